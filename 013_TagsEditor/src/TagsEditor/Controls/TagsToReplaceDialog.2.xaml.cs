/*
 * Shows a dictionary of tag replacements and asks the user to confirm with Yes, No or Cancel. The
 * constructor binds the list and builds a prompt whose wording depends on isDTE, and each button
 * handler stores its answer in Result before closing the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ConfigSuite.Internationalization;
using TagsEditor.Internal;

namespace TagsEditor.Controls;

public partial class TagsToReplaceDialog : Window, INotifyPropertyChanged
{
	/// <summary>
	/// True for Yes, false for No, null for Cancel; it also stays null if the window closes without
	/// any button, since only the three handlers set it.
	/// </summary>
	private bool? result;

	private string message;

	public bool? Result => result;

	public string Message
	{
		get
		{
			return message;
		}
		set
		{
			message = value;
			OnPropertyChanged("Message");
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public TagsToReplaceDialog()
	{
		message = "";
		InitializeComponent();
	}

	public TagsToReplaceDialog(Dictionary<string, string> tagstoReplace, bool isDTE)
	{
		message = "";
		InitializeComponent();
		tagsToReplaceList.ItemsSource = tagstoReplace;
		// isDTE chooses the member-list wording and a fixed width of 336; otherwise the tag-list
		// wording is used.
		if (isDTE)
		{
			Width = 336.0;
			promptBlock.Inlines.Add(new Bold(new Run(StringTable.Yes)));
			// The newline puts the No explanation on its own line.
			promptBlock.Inlines.Add(StringTable.ReplaceTags_MemberList2 + Environment.NewLine);
			promptBlock.Inlines.Add(new Bold(new Run(StringTable.No)));
			promptBlock.Inlines.Add(StringTable.ReplaceTags_MemberList3);
		}
		else
		{
			promptBlock.Inlines.Add(new Bold(new Run(StringTable.Yes)));
			promptBlock.Inlines.Add(StringTable.ReplaceTags_TagsList2 + Environment.NewLine);
			promptBlock.Inlines.Add(new Bold(new Run(StringTable.No)));
			promptBlock.Inlines.Add(StringTable.ReplaceTags_TagsList3);
		}
	}

	private void OnPropertyChanged(string a)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(a));
		}
	}

	private void CancelButton_Click(object a, RoutedEventArgs c)
	{
		result = null;
		Close();
	}

	private void NoButton_Click(object a, RoutedEventArgs c)
	{
		result = false;
		Close();
	}

	private void YesButton_Click(object a, RoutedEventArgs c)
	{
		result = true;
		Close();
	}
}
