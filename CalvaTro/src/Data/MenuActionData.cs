/*
 * Describes what a menu item does when clicked: an action type, its parameter text and the target
 * module id.
 */
namespace CalvaTro.Data
{
    internal class MenuActionData
    {
        #region Fields
        string moduleId;
        string parameters;
        MenuActionType actionType;
        #endregion

        #region Properties
        public string ModuleId
        {
            get { return moduleId; }
            set { moduleId = value; }
        }

        public string Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public MenuActionType ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }
        #endregion

        #region Constructor
        public MenuActionData() { }

        /// <summary>
        /// toolId is stored as ModuleId, and the action text is mapped through GetActionType.
        /// </summary>
        public MenuActionData(string action, string parameters, string toolId)
        {
            ActionType = GetActionType(action);
            Parameters = parameters;
            ModuleId = toolId;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Compares case-insensitively against select, call, execute and exit, so 'EXIT' gives
        /// Exit; any other text, null included, gives None.
        /// </summary>
        public static MenuActionType GetActionType(string action)
        {
            if (string.Compare(action, "select", true) == 0)
                return MenuActionType.Select;
            else if (string.Compare(action, "call", true) == 0)
                return MenuActionType.Call;
            else if (string.Compare(action, "execute", true) == 0)
                return MenuActionType.Execute;
            else if (string.Compare(action, "exit", true) == 0)
                return MenuActionType.Exit;
            return MenuActionType.None;
        }
        #endregion
    }
}
