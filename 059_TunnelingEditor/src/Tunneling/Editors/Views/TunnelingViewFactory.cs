/*
 * Creates a view for each document by building a new tunneling dock and asking it for one; also
 * reports the view type.
 */
using System;
using Editors;
using Metadata;
using TunnelingEditor;
using TunnelingEditor.DockableWindows;

namespace Tunneling.Editors.Views
{
	internal class TunnelingViewFactory : IViewFactory
	{
		public IView Create(ref IDocument e)
		{
			TunnelingDock tunnelingDock = new TunnelingDock();
			// A document that is not a TunDocument reaches CreateView as null.
			return tunnelingDock.CreateView(e as TunDocument);
		}

		public Type ViewType
		{
			get
			{
				return Type.GetTypeFromHandle(MetadataHandleCache.GetTypeHandle(33554445));
			}
		}
	}
}
