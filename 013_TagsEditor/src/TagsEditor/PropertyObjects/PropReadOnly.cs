/*
 * Wraps one string property, Text, whose setter calls SetChanged("Text") unless the new value
 * equals the stored one.
 */
using System.Runtime.CompilerServices;
using Editors;
namespace TagsEditor.PropertyObjects;

public class PropReadOnly : AbstractPropertyContainer
{
	private string text;

	[HidePropertyAttribute]
	public virtual string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			// While the stored text is null, every assignment notifies, including assigning null
			// again.
			if (this.text != null)
			{
				if (this.text.Equals(value))
				{
					return;
				}
			}
			this.text = value;
			SetChanged("Text");
		}
	}

	public PropReadOnly()
	{
	}
}
