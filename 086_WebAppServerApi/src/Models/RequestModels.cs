/*
 * Declares only classes with auto-implemented properties: no constructors, defaults, validation or
 * methods, so each shape here is the whole contract between a body and the action that reads it. A
 * field a body leaves out keeps its type's default: null for strings, lists, arrays and
 * dictionaries, zero for numbers and false for flags. Member names mix casing as they stand
 * (sUser, pageGuid, StoreQUality), and renaming one breaks each action that reads it. DivRemResult
 * goes the other way, as a reply.
 */
namespace WebAppServerApi.Models
{
    // The JSON bodies of the controllers' actions, written from the actions: each model holds the
    // fields its actions read, typed as the library call or the action uses them; a JSON value the action
    // unwraps itself (JsonHelper.GetValue) stays an object.
    public class AlarmExportModel
    {
        /// <summary>
        /// The three string lists and the int list arrive null when the body leaves them out, which
        /// is a different value from an empty list.
        /// </summary>
        public List<string> AlarmTypes { get; set; }
        /// <summary>
        /// Start and End stay text, and this class parses neither, so their format is whatever the
        /// exporting action expects.
        /// </summary>
        public string End { get; set; }
        public string FilePath { get; set; }
        public List<string> Groups { get; set; }
        public List<int> Priorities { get; set; }
        public string Start { get; set; }
        public List<string> Tags { get; set; }
    }

    public class AlarmHistoryModel
    {
        public bool GroupHistItems { get; set; }
        public string Message { get; set; }
        public string dateFormat { get; set; }
        public string description { get; set; }
        /// <summary>
        /// The filter comes in singular and plural pairs (description and descriptions, tagName and
        /// tagNames, fields and fieldsList). Both members of a pair can be set at once, and nothing
        /// here decides between them.
        /// </summary>
        public List<string> descriptions { get; set; }
        public string end { get; set; }
        public string fields { get; set; }
        /// <summary>
        /// A list of string lists, so each inner list is one group of strings. A missing field
        /// leaves the outer list null.
        /// </summary>
        public List<List<string>> fieldsList { get; set; }
        /// <summary>
        /// isAbsolut, isBackward and isForward are three separate flags. All false is possible, and
        /// so is more than one true, since nothing here keeps them exclusive.
        /// </summary>
        public bool isAbsolut { get; set; }
        public bool isBackward { get; set; }
        public bool isForward { get; set; }
        /// <summary>
        /// relative, start and end are all strings. Which of them a query uses is left to the
        /// reading action.
        /// </summary>
        public string relative { get; set; }
        public string start { get; set; }
        public string tagName { get; set; }
        public List<string> tagNames { get; set; }
    }

    public class AlarmModel
    {
        /// <summary>
        /// An omitted number arrives as zero, so a Deadband, Limit, Priority or Time left out looks
        /// the same as a zero sent on purpose.
        /// </summary>
        public double Deadband { get; set; }
        public double Limit { get; set; }
        public string Message { get; set; }
        public int Priority { get; set; }
        public string Tag { get; set; }
        public int Time { get; set; }
        public int TimeToLevelUp { get; set; }
        public double Variance { get; set; }
    }

    public class AlarmStatusModel
    {
        public string TagName { get; set; }
        public string Type { get; set; }
    }

    public class AlarmsRTManipulationModel
    {
        public string AlarmName { get; set; }
        public string ConnectionItem { get; set; }
        public int DaysToKeep { get; set; }
        public bool NeverDelete { get; set; }
        public string TagName { get; set; }
        /// <summary>
        /// TagsToRemove is one string, not a list, so any split into several names happens in the
        /// reading action.
        /// </summary>
        public string TagsToRemove { get; set; }
        /// <summary>
        /// Keyed by string, each key with a list of ints. A null dictionary and an empty one are
        /// different values to the action.
        /// </summary>
        public Dictionary<string, List<int>> TagsToUpdate { get; set; }
    }

    public class ArgsModel
    {
        /// <summary>
        /// Four single argument slots sit beside the Args array. A body can fill either form, and
        /// the class does not reconcile them.
        /// </summary>
        public object Arg0 { get; set; }
        public object Arg1 { get; set; }
        public object Arg2 { get; set; }
        public object Arg3 { get; set; }
        public object[] Args { get; set; }
        public string Format { get; set; }
    }

    public class AuditLogModel
    {
        public string Action { get; set; }
        public string Comment { get; set; }
        public string Message { get; set; }
        public string PageGuid { get; set; }
    }

    public class CanDoActionESignModel
    {
        public string DocName { get; set; }
        public string ObjectName { get; set; }
        public bool Permission { get; set; }
        public string ProfileName { get; set; }
    }

    public class ChangeTableTypeModel
    {
        public string DocName { get; set; }
        public bool StoreQUality { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// TableType is a bare int, 0 when omitted.
        /// </summary>
        public int TableType { get; set; }
    }

    public class ChangeUserProfileModel
    {
        public string PageGuid { get; set; }
        public string ProfileName { get; set; }
        public string UserName { get; set; }
    }

    public class DivRemModel
    {
        public int A { get; set; }
        public int B { get; set; }
        /// <summary>
        /// Result can be sent in the body as well. DivRemResult carries the answer back with its
        /// own Result.
        /// </summary>
        public int Result { get; set; }
    }

    public class DynamicTagModel
    {
        public int Index { get; set; }
        /// <summary>
        /// PropKeys and PropValues are two separate arrays. Nothing here checks that they have the
        /// same length.
        /// </summary>
        public string[] PropKeys { get; set; }
        public object[] PropValues { get; set; }
        public string Property { get; set; }
        public string PropertyName { get; set; }
        public string TagName { get; set; }
        public object Value { get; set; }
    }

    public class FileInfoModel
    {
        /// <summary>
        /// DeleteSub and Overwrite are false whenever the body omits them.
        /// </summary>
        public bool DeleteSub { get; set; }
        public string DestDirName { get; set; }
        public string DestFileName { get; set; }
        public string Filter { get; set; }
        public string FolderPath { get; set; }
        public bool Overwrite { get; set; }
        public string Param { get; set; }
        public string Path { get; set; }
        public string SourceDirName { get; set; }
        public string SourceFileName { get; set; }
    }

    public class FileModel
    {
        public string path { get; set; }
        public string text { get; set; }
    }

    public class GeometricModel
    {
        /// <summary>
        /// All ten dimensions are doubles. Those a request does not fill stay zero.
        /// </summary>
        public double Base1 { get; set; }
        public double Base2 { get; set; }
        public double BaseArea { get; set; }
        public double BaseValue { get; set; }
        public double Diagonal { get; set; }
        public double Height { get; set; }
        public double InnerRadius { get; set; }
        public double OuterRadius { get; set; }
        public double Radius { get; set; }
        public double Side { get; set; }
    }

    public class GifPlayTimeModel
    {
        public string GifFilePath { get; set; }
    }

    public class GraphicPageGuidModel
    {
        public string graphicName { get; set; }
        public string pageGuid { get; set; }
    }

    public class GraphicsModel
    {
        public string graphicName { get; set; }
        public string newTime { get; set; }
        public string newUser { get; set; }
        public string pageGuid { get; set; }
        public string screenPath { get; set; }
    }

    public class HistoryRTManipulationModel
    {
        public string ConnectionItem { get; set; }
        public int DaysToKeep { get; set; }
        public string HistoryName { get; set; }
        public bool IsProperty { get; set; }
        public bool NeverDelete { get; set; }
        public string Param { get; set; }
        public List<string> Tags { get; set; }
        /// <summary>
        /// Deadbands are keyed by string, so a key left out has no entry at all rather than a zero.
        /// </summary>
        public Dictionary<string, double> TagsDeadbands { get; set; }
        /// <summary>
        /// Type is a bare int, 0 when omitted.
        /// </summary>
        public int Type { get; set; }
    }

    public class HistoryTagModel
    {
        /// <summary>
        /// Here the range is two doubles, while HistoryTagModelByTimestamp carries its range as
        /// strings, so the two history requests are not interchangeable.
        /// </summary>
        public double endDate { get; set; }
        public double startDate { get; set; }
        public string tagName { get; set; }
    }

    public class HistoryTagModelByTimestamp
    {
        public string endDate { get; set; }
        public string filePath { get; set; }
        public string filterTag { get; set; }
        public string filterValue { get; set; }
        public List<string> headers { get; set; }
        public string startDate { get; set; }
        public List<string> tags { get; set; }
        /// <summary>
        /// tsOffset is a long and 0 when omitted.
        /// </summary>
        public long tsOffset { get; set; }
    }

    public class HtmlModel
    {
        public string PathGraphic { get; set; }
        public string Tag { get; set; }
    }

    public class LoadHistoryToTagModel
    {
        public int daysCount { get; set; }
        /// <summary>
        /// numberOfValues is a long and daysCount an int. Both are zero if the body leaves them
        /// out.
        /// </summary>
        public long numberOfValues { get; set; }
        public string sourceTagName { get; set; }
        public string startDate { get; set; }
        public string targetTagName { get; set; }
    }

    public class LoginModel
    {
        public string DomainPassword { get; set; }
        public string DomainUser { get; set; }
        public string OldPassword { get; set; }
        public string PageGuid { get; set; }
        /// <summary>
        /// Two user and password pairs sit side by side with this flag. Both pairs can arrive in
        /// one body, and the flag defaults to false.
        /// </summary>
        public bool bIsDomainUser { get; set; }
        public string sPassword { get; set; }
        public string sUser { get; set; }
    }

    public class ManipulateRuntimeModel
    {
        /// <summary>
        /// Three int dimensions, each 0 when absent.
        /// </summary>
        public int Dim1 { get; set; }
        public int Dim2 { get; set; }
        public int Dim3 { get; set; }
        public string DocName { get; set; }
        public string TagName { get; set; }
        public string Type { get; set; }
    }

    public class PageGuidModel
    {
        public string pageGuid { get; set; }
    }

    public class ReadWriteModel
    {
        public string FilePath { get; set; }
        /// <summary>
        /// Line is an int, so an omitted line number reads as 0.
        /// </summary>
        public int Line { get; set; }
        public bool Overwrite { get; set; }
        public string PathName { get; set; }
        public string Text { get; set; }
    }

    public class RoundModel
    {
        /// <summary>
        /// Digits is 0 and Mode false when omitted, beside the string Param and the double Value.
        /// </summary>
        public int Digits { get; set; }
        public bool Mode { get; set; }
        public string Param { get; set; }
        public double Value { get; set; }
    }

    public class SVIntegrationModel
    {
        /// <summary>
        /// Keys and Values are separate string arrays, with sValue a single string beside them. No
        /// length match is checked.
        /// </summary>
        public string[] Keys { get; set; }
        public string Node { get; set; }
        public string Path { get; set; }
        public string[] Values { get; set; }
        public string sValue { get; set; }
    }

    public class SVMathDoubleModel
    {
        public double Value { get; set; }
        public double Value2 { get; set; }
    }

    public class SVMathIntModel
    {
        public int Value { get; set; }
        public int Value2 { get; set; }
    }

    public class SVRecipeModel
    {
        public string FolderName { get; set; }
        public bool IsRelativePath { get; set; }
        public string Path { get; set; }
        public string RecipeFile { get; set; }
        /// <summary>
        /// SaveMode is a bare int, 0 when omitted.
        /// </summary>
        public int SaveMode { get; set; }
        public List<string> Tags { get; set; }
    }

    public class SVStringModel
    {
        public bool IgnoreCase { get; set; }
        /// <summary>
        /// IndexA, IndexB and Length are ints that nothing here checks against the strings'
        /// lengths, so negatives pass through as sent.
        /// </summary>
        public int IndexA { get; set; }
        public int IndexB { get; set; }
        public int Length { get; set; }
        public string StrA { get; set; }
        public string StrB { get; set; }
    }

    public class SVTagCopyModel
    {
        public bool CopyAllProperties { get; set; }
        public string TagToCopy { get; set; }
        public string TagToPaste { get; set; }
    }

    public class SVTagDocumentModel
    {
        public string TagName { get; set; }
    }

    public class SVTagModel
    {
        public bool ExcludeMembers { get; set; }
        public string PropKey { get; set; }
        /// <summary>
        /// PropValues is a string array here, while DynamicTagModel's is an object array.
        /// </summary>
        public string[] PropValues { get; set; }
        public bool Satisfies { get; set; }
        public string TagName { get; set; }
    }

    public class SecurityInfoModel
    {
        public bool VerifyAll { get; set; }
        public string graphicName { get; set; }
        public string lastModified { get; set; }
        public string pageGuid { get; set; }
        public string project { get; set; }
    }

    public class ServiceModel
    {
        public string serviceName { get; set; }
    }

    public class SetMultiCanDoActionESignModel
    {
        public string DocName { get; set; }
        public string ObjectName { get; set; }
        /// <summary>
        /// ProfilesAndPermissions is one string, unlike the separate ProfileName and Permission of
        /// CanDoActionESignModel.
        /// </summary>
        public string ProfilesAndPermissions { get; set; }
    }

    public class ShowEsignWindowModel
    {
        public bool CanESign { get; set; }
        public string Comment { get; set; }
        public string Params { get; set; }
        public string Password { get; set; }
        public string User { get; set; }
    }

    public class SubscribeModel
    {
        public string DocumentName { get; set; }
        public string pageGuid { get; set; }
        /// <summary>
        /// properties and tags are single strings, not lists.
        /// </summary>
        public string properties { get; set; }
        public string screenPath { get; set; }
        public string tags { get; set; }
    }

    public class TagAlarmModel
    {
        public string StartDate { get; set; }
        public int State { get; set; }
        public string TagName { get; set; }
        /// <summary>
        /// Types is a list of strings, and State is an int that is 0 when omitted.
        /// </summary>
        public List<string> Types { get; set; }
    }

    public class TagsGroupModel
    {
        public string GroupName { get; set; }
        /// <summary>
        /// TagsName is a string array, null when the body omits it.
        /// </summary>
        public string[] TagsName { get; set; }
    }

    public class UserModel
    {
        public string sLogin { get; set; }
        public string sName { get; set; }
        public string sPassword { get; set; }
        public string sProfile { get; set; }
    }

    public class ValidateEsignModel
    {
        public bool CanESign { get; set; }
        public string Password { get; set; }
        public string User { get; set; }
    }

    /// <summary>The reply of SVMath/DivRem: the quotient as text and the remainder.</summary>
    public class DivRemResult
    {
        /// <summary>
        /// Value is text while Result is an int, so the two members of the reply differ in type.
        /// </summary>
        public string Value { get; set; }
        public int Result { get; set; }
    }
}
