using System.Xml.Serialization;
using System.CodeDom.Compiler;

[GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[XmlRootAttribute(Namespace = "", IsNullable = false)]
public partial class Settings
{
    private SettingsConfiguration configurationField;

    /// <remarks/>
    public SettingsConfiguration Configuration
    {
        get
        {
            return this.configurationField;
        }
        set
        {
            this.configurationField = value;
        }
    }
}

[GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public partial class SettingsConfiguration {

    private SettingsConfigurationModule[] pagesField;

    private SettingsConfigurationModule[] pagePartsField;

    private SettingsConfigurationMenuItem[] menuItemsField;

    private string sectionField;

    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Module", IsNullable=false)]
    public SettingsConfigurationModule[] Pages
    {
        get
        {
            return this.pagesField;
        }
        set
        {
            this.pagesField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Module", IsNullable=false)]
    public SettingsConfigurationModule[] PageParts
    {
        get
        {
            return this.pagePartsField;
        }
        set
        {
            this.pagePartsField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("MenuItem", IsNullable=false)]
    public SettingsConfigurationMenuItem[] MenuItems
    {
        get
        {
            return this.menuItemsField;
        }
        set
        {
            this.menuItemsField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string section
    {
        get
        {
            return this.sectionField;
        }
        set
        {
            this.sectionField = value;
        }
    }
}

[GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public partial class SettingsConfigurationModule {

    private string dllField;

    private string idField;

    private string captionField;

    private string iconField;

    private string parentField;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string dll
    {
        get
        {
            return this.dllField;
        }
        set
        {
            this.dllField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string caption
    {
        get
        {
            return this.captionField;
        }
        set
        {
            this.captionField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string icon
    {
        get
        {
            return this.iconField;
        }
        set
        {
            this.iconField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string parent
    {
        get
        {
            return this.parentField;
        }
        set
        {
            this.parentField = value;
        }
    }
}

[GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public partial class SettingsConfigurationMenuItem {

    private string idField;

    private string captionField;

    private string parentField;

    private string actionField;

    private string moduleIdField;

    private string parametersField;

    private byte beginGroupField;

    private bool beginGroupFieldSpecified;

    private string shortcutField;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string id
    {
        get
        {
            return this.idField;
        }
        set
        {
            this.idField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string caption
    {
        get
        {
            return this.captionField;
        }
        set
        {
            this.captionField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string parent
    {
        get
        {
            return this.parentField;
        }
        set
        {
            this.parentField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string action
    {
        get
        {
            return this.actionField;
        }
        set
        {
            this.actionField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string moduleId
    {
        get
        {
            return this.moduleIdField;
        }
        set
        {
            this.moduleIdField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string parameters
    {
        get
        {
            return this.parametersField;
        }
        set
        {
            this.parametersField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte beginGroup
    {
        get
        {
            return this.beginGroupField;
        }
        set
        {
            this.beginGroupField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool beginGroupSpecified
    {
        get
        {
            return this.beginGroupFieldSpecified;
        }
        set
        {
            this.beginGroupFieldSpecified = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string shortcut
    {
        get
        {
            return this.shortcutField;
        }
        set
        {
            this.shortcutField = value;
        }
    }
}
