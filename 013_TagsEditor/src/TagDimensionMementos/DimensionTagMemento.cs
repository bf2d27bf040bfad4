/*
 * Undo/redo snapshot for a row's array shape: dimension, three sizes and the dynamic flag. Restore
 * captures the row's current shape as the inverse memento and writes the stored shape. Dimension
 * is written first, and the sizes are set only if the dimension setter kept the value. While the
 * setters run, undo recording through the static TView flag and the row's messages are switched
 * off.
 */
using Memento;
using TagsEditor;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagDimensionMementos;

internal class DimensionTagMemento : TagMemento
{
	private int _index;

	private int _dimension;

	private int _size1;

	private int _size2;

	private int _size3;

	private bool _dynamic;

	private object _actingTagName = "";

	public DimensionTagMemento(int index, int dimension, int size1, int size2, int size3, string actingTagName, bool dynamic)
	{
		_index = index;
		_dimension = dimension;
		_size1 = size1;
		_size2 = size2;
		_size3 = size3;
		_actingTagName = actingTagName;
		_dynamic = dynamic;
	}

	public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tags)
	{
		TagWrapper data = tags[_index].Data;
		// The current values are read before any setter runs, so the returned memento undoes
		// exactly this restore.
		IMemento<VirtualizingCollection<TagWrapper>> result = new DimensionTagMemento(_index, data.Dimension, data.Size1, data.Size2, data.Size3, data.Name, data.Dynamic);
		// Both flags are turned off here and switched back on at each of the two returns. An
		// exception thrown by a setter would leave them off.
		TView.allowUndoRedo = false;
		data.m_sMessageEnabled = false;
		data.Index = _index;
		data.Dimension = _dimension;
		// If the setter did not keep the restored dimension, restoring stops and returns null
		// instead of a redo snapshot; the undo/redo flag and messages are re-enabled first.
		if (data.Dimension != _dimension)
		{
			TView.allowUndoRedo = true;
			data.m_sMessageEnabled = true;
			return null;
		}
		// Sizes are set in the order 1, 2, 3 and then Dynamic. They are reached only after the
		// dimension check passes.
		data.Size1 = _size1;
		data.Size2 = _size2;
		data.Size3 = _size3;
		data.Dynamic = _dynamic;
		data.View.SetSelectedProperty(data, _select: false);
		data.View.SetSelectedItem(data, _select: false);
		TView.allowUndoRedo = true;
		data.m_sMessageEnabled = true;
		return result;
	}
}
