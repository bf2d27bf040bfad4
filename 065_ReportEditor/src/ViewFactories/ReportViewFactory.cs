/*
 * Builds report views: each Create call makes a new ReportDock, which creates the view for the
 * document passed in as a ReportDocument.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Editors;
using ReportEditor;
using ReportEditor.DockableWindows;
using ReportEditor.Objects;

namespace ViewFactories
{
    internal class ReportViewFactory : IViewFactory
    {
        public IView Create(ref IDocument document)
        {
            ReportDock Dock= new ReportDock();
            return Dock.CreateView(document as ReportDocument);
        }
        public Type ViewType => typeof(ReportView);
    }
}
