namespace CommonUtils
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using selmcrmi.DbStructure;

    /// <summary>
    /// The Windows logs that the event store knows (DbStructureInfo), with check boxes, under one node
    /// per log type. Checking a type node checks its logs. The logs are read when the control is
    /// first shown (then AfterLoading is raised) and again by RefreshTree.
    /// </summary>
    public class LogsCheckTreeView : TreeView
    {
        private List<string> _checkedLogs = new List<string>();
        private bool _loaded;
        private bool _setting;

        public LogsCheckTreeView()
        {
            CheckBoxes = true;
        }

        /// <summary>
        /// Raised once the logs are first shown in the tree
        /// </summary>
        public event EventHandler AfterLoading;

        /// <summary>
        /// Names of the checked logs; setting null checks none
        /// </summary>
        public List<string> CheckedLogs
        {
            get
            {
                if (!_loaded)
                    return new List<string>(_checkedLogs);
                List<string> names = new List<string>();
                foreach (TreeNode log in Logs())
                    if (log.Checked)
                        names.Add(((LogTableInfo)log.Tag).LogName);
                return names;
            }
            set
            {
                _checkedLogs = value == null ? new List<string>() : new List<string>(value);
                ApplyChecks();
            }
        }

        /// <summary>
        /// Ids of the checked logs; setting checks those logs
        /// </summary>
        public List<Guid> CheckedLogsIds
        {
            get
            {
                List<Guid> ids = new List<Guid>();
                foreach (TreeNode log in Logs())
                    if (log.Checked)
                        ids.Add(((LogTableInfo)log.Tag).Id);
                return ids;
            }
            set
            {
                if (value == null)
                    return;
                List<string> names = new List<string>();
                foreach (LogTableInfo info in DbStructureInfo.GetLogTables())
                    if (value.Contains(info.Id))
                        names.Add(info.LogName);
                CheckedLogs = names;
            }
        }

        /// <summary>
        /// A virtual log (all logs) is checked; this tree shows none
        /// </summary>
        public bool IsVirtualLogChecked { get; set; }

        public bool ShowVirtualLogs { get; set; }

        public bool ShowContextMenu { get; set; }

        /// <summary>
        /// Reads the logs again (after one was added), keeping the checked ones
        /// </summary>
        public void RefreshTree()
        {
            if (_loaded)
                _checkedLogs = CheckedLogs;
            Fill();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (_loaded || DesignMode)
                return;
            Fill();
            if (AfterLoading != null)
                AfterLoading(this, EventArgs.Empty);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            if (_setting)
                return;
            if (e.Node.Parent == null)
            {
                _setting = true;
                foreach (TreeNode log in e.Node.Nodes)
                    log.Checked = e.Node.Checked;
                _setting = false;
            }
            base.OnAfterCheck(e);
        }

        private void Fill()
        {
            BeginUpdate();
            Nodes.Clear();
            foreach (LogTableInfo info in DbStructureInfo.GetLogTables())
            {
                string group = info.Type == LogType.ltExtendedLogs ? "Extended logs" : "Windows logs";
                TreeNode parent = Nodes[group] ?? Nodes.Add(group, group);
                TreeNode node = parent.Nodes.Add(info.LogName, string.IsNullOrEmpty(info.DisplayString) ? info.LogName : info.DisplayString);
                node.Tag = info;
            }
            ExpandAll();
            EndUpdate();
            _loaded = true;
            ApplyChecks();
        }

        private void ApplyChecks()
        {
            if (!_loaded)
                return;
            _setting = true;
            foreach (TreeNode group in Nodes)
            {
                bool all = group.Nodes.Count > 0;
                foreach (TreeNode log in group.Nodes)
                {
                    log.Checked = _checkedLogs.Contains(((LogTableInfo)log.Tag).LogName);
                    all &= log.Checked;
                }
                group.Checked = all;
            }
            _setting = false;
        }

        private IEnumerable<TreeNode> Logs()
        {
            foreach (TreeNode group in Nodes)
                foreach (TreeNode log in group.Nodes)
                    yield return log;
        }
    }
}
