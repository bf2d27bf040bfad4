using Editors;

using Kernel;
using Kernel.Exceptions;
using Kernel.Helpers;
using RuleBasedSystemEditor;

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

using WPFHelpers;

namespace Suite.Controls;

public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
{
    #region StudioTreeNodeMethods

    #region StudioTreeNodeMethods_Private

#if false // repeat of StudioTreeNode.Core.cs
    public void UpdateRbsIcon(string nodePath)
    {
        RuleBasedSystemEditor.RBSDocument? doc;
        if (editor is null)
            return;
        doc = editor.CreateDocument(System.IO.Path.Combine(nodePath)) as RuleBasedSystemEditor.RBSDocument;
        if (doc is null)
            return;
        if (doc.IgnoreFactDocument)
            throw new RbsInvalidFactException();
        RbsStatus ruleStatus = (RbsStatus)doc.Status;
        if (doc.Type == 1)
        {
            ruleStatus = (RbsStatus)doc.RulesConfig.RuleStatus;
            RuleBasedSystemEditor.RBSDocument.RbsUpdateStatusEvent += new RuleBasedSystemEditor.RBSDocument.RbsUpdateStatusHandler(this.OnRbsUpdateStatus);
        }
        this.ApplyRbsStatusIcon(ruleStatus);
    }
#endif

    private void ApplyRbsStatusIcon(RbsStatus status)
    {
        switch (status)
        {
            case RbsStatus.NotCompiled:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\Flowchart.png", "RuleBasedSystemEditor");
                break;
            case RbsStatus.AssertionsToCheck:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\Assertions.png", "RuleBasedSystemEditor");
                this.isFlowchartNode = true;
                break;
            case RbsStatus.ErrorsFound:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\RbsIconRed.png", "RuleBasedSystemEditor");
                break;
            case RbsStatus.Disabled:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\FlowchartDisabled.png", "RuleBasedSystemEditor");
                break;
            case RbsStatus.OK:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\RbsIconGreen.png", "RuleBasedSystemEditor");
                break;
            case RbsStatus.AssertionsFound:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\RbsIconBlue.png", "RuleBasedSystemEditor");
                this.isDocumentMissing = true;
                break;
            case RbsStatus.OKWarningsPresent:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\RbsIconYellow.png", "RuleBasedSystemEditor");
                break;
            case RbsStatus.Fact:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\Facts.png", "RuleBasedSystemEditor");
                this.IsRbsFact = true;
                break;
            case RbsStatus.CompileFailed:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\RbsIconDisabled.png", "RuleBasedSystemEditor");
                break;
            case RbsStatus.Stopped:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\images\\RbsIconGray.png", "RuleBasedSystemEditor");
                break;
        }
    }

#if false // MachineLearningEditor: declared by no part, and the studio registers no machine learning editor (Main.InitializeProject.cs AddEditor), so no node has one
    public void UpdateMLIcon(string nodePath)
    {
        MachineLearningEditor.MLDocument? document;
        if (editor is null)
            return;
        document = editor.CreateDocument(System.IO.Path.Combine(nodePath)) as MachineLearningEditor.MLDocument;
        if (document is null)
            return;
        switch (document.Type)
        {
            case 1:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\BinaryClassification.png", "MachineLearningEditor");
                return;
            case 0:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\Regression.png", "MachineLearningEditor");
                return;
            case 6:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\AnomalyDetectionMultiVariate.png", "MachineLearningEditor");
                return;
            case 4:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\Clustering.png", "MachineLearningEditor");
                return;
            case 3:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\Forecasting.png", "MachineLearningEditor");
                return;
            case 5:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\AnomalyDetectionTimeSeries.png", "MachineLearningEditor");
                break;
            case 2:
                this.Icon = WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\MulticlassClassification.png", "MachineLearningEditor");
                return;
        }
    }

    private void OnRbsUpdateStatus(string path, int statusValue)
    {
        if (string.IsNullOrEmpty(path) || path != this.Path)
            return;
        RbsStatus status = (RbsStatus)statusValue;
        this.ApplyRbsStatusIcon(status);
        if (this.propertyChanged is null)
            return;
        PropertyChangedEventArgs e = new("Icon");
        propertyChanged.Invoke(this, e);
    }
#endif

    #endregion StudioTreeNodeMethods_Private

    #region StudioTreeNodeMethods_Internal

#if false // repeat of StudioTreeNode.Core.cs
    public void SortItems()
    {
        base.Items.SortDescriptions.Clear();
        base.Items.SortDescriptions.Add(new SortDescription("IsSystem", ListSortDirection.Descending));
        base.Items.SortDescriptions.Add(new SortDescription("IsTagsGroup", ListSortDirection.Ascending));
        base.Items.SortDescriptions.Add(new SortDescription("IsFolder", ListSortDirection.Descending));
        if (editor is RuleBasedSystemEditor.RBSEditor)
        {
            base.Items.SortDescriptions.Add(new SortDescription("IsRbsAssertion", ListSortDirection.Ascending));
            base.Items.SortDescriptions.Add(new SortDescription("IsRbsFact", ListSortDirection.Ascending));
        }
        base.Items.SortDescriptions.Add(new SortDescription("NodeName", ListSortDirection.Ascending));
    }
#endif

#if false // repeat of StudioTreeNode.Core.cs
    public void LoadServiceTree(string[] files)
    {
        int startupIndex = -1;
        int startupDot = 0;
        for (int index = files.Length - 1; index >= 0; --index)
        {
            startupDot = files[index].LastIndexOf('.');
            if (startupDot >= 0 && Paths.GetNameFromPath(files[index].Substring(0, startupDot)).CompareTo("Startup") == 0)
            {
                startupIndex = index;
                break;
            }
        }
        if (startupIndex != -1)
        {
            StudioTreeNode treeNode = new StudioTreeNode(Paths.GetNameFromPath(files[startupIndex].Substring(0, startupDot)), this.editor.DocumentIcon, this.editor);
            base.Items.Add(treeNode);
        }
        for (int i = 0; i < files.Length; ++i)
        {
            if (files[i].ToUpper().Contains("TUN___F381D1D201A24018B6CD792B2A344A37".ToUpper()))
                continue;
            int dotIndex = files[i].LastIndexOf('.');
            if (dotIndex >= 0)
            {
                StudioTreeNode studioTreeNode = new(Paths.GetNameFromPath(files[i].Substring(0, dotIndex)), this.editor.DocumentIcon, this.editor);
                if (studioTreeNode.NodeName.CompareTo("Startup") != 0)
                    base.Items.Add(studioTreeNode);
            }
        }
    }
#endif

    #endregion StudioTreeNodeMethods_Internal

    #endregion StudioTreeNodeMethods
}
