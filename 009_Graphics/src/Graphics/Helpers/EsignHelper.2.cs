/*
 * Checks electronic signatures for a named control in a named graphic document. The name-based
 * entry points return false if auditing is off, if either name is null or empty, if the viewer tag
 * manager is not running, or if the object cannot be resolved. GetEsignObject asks the service
 * client for the object while the viewer runs. Otherwise it loads the .gra document from the
 * graphics folder, searching subfolders if needed, and matches the control by name. The dialog
 * overload stores the confirmed comment in the shared static EsignCommentary, which callers read
 * after it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Graphics.Models.Document;
using Graphics.Objects;
using Kernel.AppClient;
using Kernel.Configuration;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using WPFHelpers.Dialogs;

namespace Graphics.Helpers;

public class EsignHelper
{
	/// <summary>Esign (auditoria) comment for use of callback</summary>
	public static string EsignCommentary = "";

	/// <summary>Show the esign dialog</summary>
	/// <param name="docName">Document name</param>
	/// <param name="objName">Control name(Name property from object control)</param>
	/// <returns>True if the esign dialog was confirmed</returns>
	public static bool ShowEsignWindow(string docName, string objName)
	{
		IObjectSecurity esignObject = null;
		if (!ProjectSettingsHandler.AuditEnabled)
		{
			return false;
		}
		if (string.IsNullOrEmpty(docName) || string.IsNullOrEmpty(objName))
		{
			RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.Graphics, string.Format(StringTable.ShowESignWindow_Error_Parameters, "SVSecurity.ShowEsignWindow"));
			return false;
		}
		if (!ViewerTagManager.IsRunning)
		{
			return false;
		}
		// The literal is only a label that appears in the log messages written when the lookup
		// fails.
		esignObject = GetEsignObject(docName, objName, "SVSecurity.ShowEsignWindow");
		if (esignObject == null)
		{
			return false;
		}
		return ShowEsignWindow(esignObject);
	}

	/// <summary>Verify if esign data is valid</summary>
	/// <param name="docName">Document name</param>
	/// <param name="objName">Control name of the object to validate esign</param>
	/// <param name="user">User to login</param>
	/// <param name="password">Password to verify rule of esign</param>
	/// <param name="message">Validate message</param>
	/// <param name="comment">Comment to auditoria</param>
	/// <param name="actionTrue">Esign true</param>
	/// <param name="actionFalse">Esign false</param>
	/// <returns>True if is verified</returns>
	public static bool ValidateEsign(string docName, string objName, string user, string password, string message, string comment, string actionTrue, string actionFalse)
	{
		IObjectSecurity esignObject = null;
		if (!ProjectSettingsHandler.AuditEnabled)
		{
			return false;
		}
		if (string.IsNullOrEmpty(docName) || string.IsNullOrEmpty(objName))
		{
			RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.Graphics, string.Format(StringTable.ShowESignWindow_Error_Parameters, "SVSecurity.ValidateEsign"));
			return false;
		}
		if (!ViewerTagManager.IsRunning)
		{
			return false;
		}
		esignObject = GetEsignObject(docName, objName, "SVSecurity.ValidateEsign");
		if (esignObject == null)
		{
			return false;
		}
		// Unlike ShowEsignWindow, the credentials and actions are checked by SecurityHandler
		// directly, without showing a dialog.
		return SecurityHandler.CanEsignObject(esignObject, user, password, message, comment, actionTrue, actionFalse);
	}

	public static IObjectSecurity GetEsignObject(string docName, string objName, string functioNameLog)
	{
		if (ViewerTagManager.IsRunning)
		{
			return ServiceClientHelper.GetIObjectSecurity(docName, objName, functioNameLog);
		}
		// Reached only when the viewer is not running, so the two entry points above never get
		// here because they return earlier.
		string graphicPath = Path.Combine(Paths.GraphicsPath, docName);
		if (!File.Exists(Path.Combine(Paths.GraphicsPath, docName + ".gra")))
		{
			// If no file with that name exists anywhere below the folder, graphicPath becomes an
			// empty string.
			graphicPath = GetFileInFolder(Paths.GraphicsPath, docName + ".gra");
		}
		// Every ".gra" in the path is removed, so "Graphics\Sub\Pump.gra" becomes
		// "Graphics\Sub\Pump" before CreateDocument receives it.
		GDocument gDocument = new GEditor().CreateDocument(graphicPath.Replace(".gra", "")) as GDocument;
		if (gDocument == null)
		{
			RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.Graphics, string.Format(StringTable.ShowESignWindow_Error_GraphicName, functioNameLog, docName));
			return null;
		}
		// The match is exact and case-sensitive; if several items share the name, the first in
		// Items order wins.
		IGraphicObject gObject = gDocument.Items.FirstOrDefault((IGraphicObject obj) => obj.Name.Text == objName);
		if (gObject == null)
		{
			RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.Graphics, string.Format(StringTable.ShowESignWindow_Error_ObjectName, functioNameLog, objName, docName));
			return null;
		}
		return gObject;
	}

	/// <summary>
	/// Depth-first search: it checks the folder itself, then recurses into each subdirectory in the
	/// order GetDirectories returns them. It returns the first path found, or an empty string when
	/// none matches.
	/// </summary>
	private static string GetFileInFolder(object p, object objectName)
	{
		if (File.Exists(Path.Combine((string)p, (string)objectName)))
		{
			return Path.Combine((string)p, (string)objectName);
		}
		string[] directories = Directory.GetDirectories((string)p);
		for (int i = 0; i < directories.Length; i++)
		{
			string text = directories[i];
			string found = GetFileInFolder(text, objectName);
			if (found != "")
			{
				return found;
			}
		}
		return "";
	}

	public static bool ShowEsignWindow(IObjectSecurity obj, string commentary = "")
	{
		if (obj == null)
		{
			return false;
		}
		LoginDialog frmLoginEsign = new LoginDialog((string)null, editUserFlag: false, esign: true, (string)null, (string)null, obj, commentary);
		bool? dialogResult = ((Window)frmLoginEsign).ShowDialog();
		// ShowDialog returns a nullable bool, and only an explicit true keeps the comment; false
		// or null clears it.
		string comment = ((dialogResult.HasValue && dialogResult.Value) ? frmLoginEsign.Comment : "");
		EsignCommentary = comment;
		return dialogResult.GetValueOrDefault();
	}
}
