/*
 * Shape of one alarm or user event row as shown in a property grid. The Browsable attributes
 * decide which members the grid lists, and AttributeDisplayName and AttributeDescription supply
 * each member's caption and description strings. Several values appear twice: once as a browsable
 * ITagProperty and once as a hidden, typed twin (DateTime?, int, string or EnumAlarmState), most
 * of which can be set. The underlying IAlarm and IUserEvent are also exposed, both hidden from the
 * grid.
 */
using System;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using Kernel.Alarm;
using Kernel.Tag;

namespace Graphics.Objects.Properties;

public interface IAlarmEvent
{
	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_StartTime")]
	[AttributeDescription("Description_IAlarm_StartTime")]
	ITagProperty StartTime { get; }

	/// <summary>
	/// Settable, hidden twin of StartTime; because it is nullable, a row can carry no start time.
	/// </summary>
	[Browsable(false)]
	DateTime? StartTimeDate { get; set; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_ReturnTime")]
	[AttributeDescription("Description_IAlarm_ReturnTime")]
	ITagProperty ReturnTime { get; }

	/// <summary>
	/// Settable, hidden twin of ReturnTime, also nullable.
	/// </summary>
	[Browsable(false)]
	DateTime? ReturnTimeDate { get; set; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_AckTime")]
	[AttributeDescription("Description_IAlarm_AckTime")]
	ITagProperty AckTime { get; }

	/// <summary>
	/// Settable, hidden twin of AckTime, also nullable.
	/// </summary>
	[Browsable(false)]
	DateTime? AckTimeDate { get; set; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_Type")]
	[AttributeDescription("Description_IAlarm_Type")]
	string Type { get; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_Priority")]
	[AttributeDescription("Description_Priority")]
	ITagProperty Priority { get; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_Message")]
	[AttributeDescription("Description_Message")]
	ITagProperty Message { get; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_Group")]
	[AttributeDescription("Description_IAlarm_Group")]
	ITagProperty Group { get; }

	/// <summary>
	/// One of only three ITagProperty members hidden from the grid, the others being AlarmState and
	/// LastAlarmState.
	/// </summary>
	[Browsable(false)]
	ITagProperty Ack { get; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_TagName")]
	[AttributeDescription("Description_IAlarm_TagName")]
	string TagName { get; }

	/// <summary>
	/// The only browsable string here that also has a setter.
	/// </summary>
	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_TagValue")]
	[AttributeDescription("Description_IAlarm_TagValue")]
	string TagValue { get; set; }

	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IAlarm_TagDescription")]
	[AttributeDescription("Description_IAlarm_TagDescription")]
	string TagDescription { get; }

	/// <summary>
	/// The only browsable member that is a plain DateTime? with a setter instead of an
	/// ITagProperty.
	/// </summary>
	[Browsable(true)]
	[AttributeDisplayName("DisplayName_IUserEvent_EventTime")]
	[AttributeDescription("Description_IUserEvent_EventTime")]
	DateTime? EventTime { get; set; }

	/// <summary>
	/// Hidden typed twins of Priority, Message and Group follow, each with a setter.
	/// </summary>
	[Browsable(false)]
	int PriorityInt { get; set; }

	[Browsable(false)]
	string MessageString { get; set; }

	[Browsable(false)]
	string GroupString { get; set; }

	/// <summary>
	/// The current and last states each come both as an ITagProperty and as a settable
	/// EnumAlarmState.
	/// </summary>
	[Browsable(false)]
	ITagProperty AlarmState { get; }

	[Browsable(false)]
	EnumAlarmState AlarmStateEnum { get; set; }

	[Browsable(false)]
	ITagProperty LastAlarmState { get; }

	[Browsable(false)]
	EnumAlarmState LastAlarmStateEnum { get; set; }

	[Browsable(false)]
	IAlarm Alarm { get; }

	[Browsable(false)]
	IUserEvent Event { get; }

	/// <summary>
	/// Has no Browsable attribute, so the grid applies its default for BrowsableAttribute, which is
	/// to show the member.
	/// </summary>
	string Commentary { get; }
}
