namespace EvtMgrs
{
    /// <summary>
    /// An object handle opened on a machine, as ObjectMgr keeps it between the open and the close event.
    /// Fields, because ObjectMgr parses into them with out.
    /// </summary>
    public class ObjectInfo
    {
        public int objectID;
        public int processID;
        public string objectName;
        public string clientUserName;
    }
}
