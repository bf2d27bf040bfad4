/*
 * Decides whether an OPC HDA item's tag is already bound to a communication source other than the
 * current OPC HDA document. The tag name is resolved through a tag enumerator, and then through
 * the tag manager that owns it. The checks run while that manager is locked. A tag counts as
 * configured when its own server, a dynamic-vector child's server or a parent dynamic vector's
 * server is a real one. It also counts when its communication group names a different document.
 */
namespace OPCHDAClientEditor;

using ConfigSuite;

using System;

using System.Windows;

/// <summary>
/// Interaction logic for OPCHDAView.xaml
/// </summary>
public partial class OPCHDAView : System.Windows.Controls.Grid, Editors.IView,
												Editors.ISelectable, IDisposable,
														   Editors.ICommunicationView, System.ComponentModel.INotifyPropertyChanged
{
	/// <summary>
	/// Checks if tag has already been configured. 
	/// </summary>
	/// <param name="oItem"></param>
	/// <returns></returns>
	public bool IsTagConfigured(OPCHDAKernel.OPCHDAItemProperties oItem)
	{
		// Declared outside the try so the finally block can dispose it on every exit path.
		Kernel.Tag.GeneralTagEnumerator tagEnum = null;
		try
		{
			if (!string.IsNullOrEmpty(oItem.Tag))
			{
				// Only the first match from the enumerator is examined.
				tagEnum = new Kernel.Tag.GeneralTagEnumerator("@" + oItem.Tag, null);

				if (tagEnum.MoveNext())
				{
					// A null manager skips every check and falls through to return false.
					Kernel.Tag.TagManager managerFromTagName = Kernel.Tag.TagManager.GetManagerFromTagName(tagEnum.Current.MainTag);
					if (managerFromTagName != null)
					{
						// The lock spans the lookup and all server and group checks, so they see
						// one consistent tag state.
						lock (managerFromTagName)
						{
							// Search normal tags for given tag
							object tagFromManager = tagEnum.FindTag(tagEnum.Current);
							if (tagFromManager is Kernel.Tag.Vector1Dim)
							{
								if (!(tagFromManager is Kernel.Tag.DynamicVector))
								{
									// A fixed-size vector name is pointed at its first element,
									// e.g. "V" becomes "V[0]" while "V[2]" stays as is; this
									// rewrites the caller's oItem.Tag.
									if (!oItem.Tag.EndsWith("]"))
										oItem.Tag = oItem.Tag + "[0]";
								}
							}

							Kernel.Tag.ITag internalTag = managerFromTagName.GetTag(oItem.Tag, false);
							// When the lookup yields a dummy tag, only a dynamic vector can still
							// be reported as configured.
							if (Kernel.Tag.TagManager.IsDummyTag(internalTag))
							{
								if (tagFromManager is Kernel.Tag.DynamicVector)
								{
									Kernel.Tag.DynamicVector dynamicVector = tagFromManager as Kernel.Tag.DynamicVector;
									// Any child with a non-null, non-Dummy server returns true,
									// and here an OPC_HDA child counts as well.
									if (dynamicVector.Size1.ValueInt > 0)
									{
										dynamicVector.Reset();
										while (dynamicVector.MoveNext())
										{
											Kernel.Tag.ITypeString item = dynamicVector.Current;
											if (item is Kernel.Tag.ITag)
											{
												Kernel.Tag.ITag childTag = item as Kernel.Tag.ITag;
												if (childTag.CommUri.Server != null && childTag.CommUri.Server != Kernel.Helpers.ServerType.Dummy.ToString())
												{
													return true;
												}
											}
										}
									}

									// Only the last path segment is kept, e.g. "Area/Doc1" gives
									// "Doc1", so it can be compared with this document's name.
									string serverPath = dynamicVector.CommUri.Group;
									if (serverPath.Contains("\\") || serverPath.Contains("/"))
									{
										string[] pathParts = serverPath.Split(new char[] { '\\', '/' });
										serverPath = pathParts[pathParts.Length - 1];
									}

									string vectorServer = dynamicVector.CommUri.Server;
									// Any real server other than OPC_HDA counts as configured; a
									// null or Dummy server does not.
									if (vectorServer != Kernel.Helpers.ServerType.OPC_HDA.ToString() && vectorServer != null && vectorServer != Kernel.Helpers.ServerType.Dummy.ToString())
										return true;

									// A group naming another document means the tag is configured
									// elsewhere; an empty group does not.
									if (serverPath != m_OPCHDADocument.FullNameDocument && !string.IsNullOrEmpty(serverPath))
										return true;
								}

								return false;
							}
							else
							{
								if (oItem.Tag.EndsWith("]"))
								{
									// The index is stripped, e.g. "V[3]" gives "V", to check
									// whether the parent is a dynamic vector with a real server.
									string vectorName = oItem.Tag.Substring(0, oItem.Tag.LastIndexOf("["));
									Kernel.Tag.GeneralTagEnumerator vectorEnum = new Kernel.Tag.GeneralTagEnumerator("@" + vectorName, null);
									if (vectorEnum.MoveNext())
									{
										Kernel.Tag.ITypeString vectorTag = vectorEnum.FindTag(vectorEnum.Current);
										if (vectorTag != null && vectorTag is Kernel.Tag.DynamicVector)
										{
											Kernel.Tag.DynamicVector parentVector = vectorTag as Kernel.Tag.DynamicVector;
											if (parentVector.CommUri.Server != null && parentVector.CommUri.Server != Kernel.Helpers.ServerType.Dummy.ToString())
											{
												return true;
											}
										}
									}
									vectorEnum.Dispose();
									vectorEnum = null;
								}

								string tagPath = internalTag.CommUri.Group;
								if (tagPath.Contains("\\") || tagPath.Contains("/"))
								{
									string[] pathParts = tagPath.Split(new char[] { '\\', '/' });
									tagPath = pathParts[pathParts.Length - 1];
								}

								string tagServer = internalTag.CommUri.Server;
								if (tagServer != Kernel.Helpers.ServerType.OPC_HDA.ToString() && tagServer != null && tagServer != Kernel.Helpers.ServerType.Dummy.ToString())
								{
									return true;
								}

								if (tagPath != m_OPCHDADocument.FullNameDocument && !string.IsNullOrEmpty(tagPath))
								{
									return true;
								}

								return false;
							}
						}
					}
				}
			}
			return false;
		}
		catch (Exception)
		{
			// Any exception during resolution reports the tag as not configured.
			return false;
		}
		finally
		{
			if (tagEnum != null)
			{
				tagEnum.Dispose();
				tagEnum = null;
			}
		}
	}
}
