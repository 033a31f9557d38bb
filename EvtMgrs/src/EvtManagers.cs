/*
 * Holds one lazily created, process-wide instance of each event manager, each built on first
 * request inside a lock on that manager's type, so concurrent first calls share one instance. Only
 * the descriptions manager is ever discarded: a database-change notification clears it, and the
 * next request builds a fresh one against the new database. The machine load and unload calls
 * forward to the process manager.
 */
using LANDETRO.Selenium.Events;
using LANDETRO.Events.Common;
using selmcrmi;
using Logger;

namespace EvtMgrs
{
    public static class EvtManagers
    {
        static DescriptionsMgr descMgr;
        static ExtTagsMgr tagsMgr;
        static AdminUsersMgr adminsMgr;
        static ProcessMgr processMgr;
        static GraphicsCacheMgr graphicsMgr;
        static LANDETROEventsMgr landetroEventsMgr;
        static ConnectionsMgr connectionsMgr;



        static EvtEncryptionMgr evtEncryptionMgr;

        static ObjectMgr objectMgr;

        /// <summary>
        /// Subscribes once, when the class is first used, so the description cache is reset on
        /// every later database change.
        /// </summary>
        static EvtManagers()
        {
            DLibConnector.DLibAPI.DatabaseChanged += new DLibConnector.DLibAPI.DatabaseChangedHandler(OnDatabaseChanged);
        }



        static public void OnDatabaseChanged()
        {
            // Uses the same lock as GetDescriptionsMgr, so a reset cannot interleave with a
            // half-built instance; clearing the field drops the cache rather than rebuilding it
            // here.
            lock (typeof(DescriptionsMgr))
            {
                LANDETROLog.LogInfo("Main database changed, clearing description cache.");
                descMgr = null;
            }
        }

        static public DescriptionsMgr GetDescriptionsMgr()
        {
            lock(typeof(DescriptionsMgr))
            {
                if (descMgr == null)
                {
                    descMgr = new DescriptionsMgr();
                    LANDETROLog.LogInfo("Description cache initialized to main db id " + descMgr.DatabaseID);
                }
                
                return descMgr;
            }
        }
        static public ExtTagsMgr GetExtTagsMgr()
        {
            lock(typeof(ExtTagsMgr))
            {
                return tagsMgr ?? (tagsMgr = new ExtTagsMgr());
            }
        }

        static public AdminUsersMgr GetAdminUsersMgr()
        {
            lock(typeof(AdminUsersMgr))
            {
                return adminsMgr ?? (adminsMgr = new AdminUsersMgr());
            }
        }

        static public ProcessMgr GetProcessMgr()
        {
            lock(typeof(ProcessMgr))
            {
                return processMgr ?? (processMgr = new ProcessMgr());
            }
        }

        static public GraphicsCacheMgr GetGraphicsCacheMgr()
        {
            lock(typeof(GraphicsCacheMgr))
            {
                return graphicsMgr ?? (graphicsMgr = new GraphicsCacheMgr());
            }
        }

        static public LANDETROEventsMgr GetLANDETROEventsMgr()
        {
            lock(typeof(LANDETROEventsMgr))
            {
                // Initialize runs inside the lock before the field is returned, so no caller
                // receives an uninitialized instance.
                if (landetroEventsMgr == null)
                {
                    landetroEventsMgr = new LANDETROEventsMgr();
                    landetroEventsMgr.Initialize();
                }
                return landetroEventsMgr;
            }
        }
        static public ConnectionsMgr GetConnectionsMgr()
        {
            lock(typeof(ConnectionsMgr))
            {
                return connectionsMgr ?? (connectionsMgr = new ConnectionsMgr());
            }
        }

        static public EvtEncryptionMgr GetEvtEncryptionMgr()
        {
            lock(typeof(EvtEncryptionMgr))
            {
                // The first call also loads the field definition file and, through that
                // constructor, may create the tags manager under its own separate lock.
                return evtEncryptionMgr ?? (evtEncryptionMgr = new EvtEncryptionMgr());
            }
        }

        static public ObjectMgr GetObjectMgr()
        {
            lock(typeof(ObjectMgr))
            {
                return objectMgr ?? (objectMgr = new ObjectMgr());
            }
        }

        static public void LoadDataForMachine(string machine)
        {
            GetProcessMgr().LoadDataForMachine(machine);
        }

        static public void UnloadDataForMachine(string machine)
        {
            GetProcessMgr().UnloadDatatForMachine(machine);
        }

    }
}
