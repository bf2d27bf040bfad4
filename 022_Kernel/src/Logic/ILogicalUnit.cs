using System;
using System.Collections.Generic;
using Kernel.Engine;
using Kernel.Tag;

namespace Kernel.Logic
{
    /// <summary>
    /// One function of custom logic: its source, the C# it is parsed into (a
    /// <c>Func____&lt;Id&gt;</c> method of a <c>SmartView.CustomLogic</c> class), the compiled object
    /// it runs on, and the subscription of the tags it reads.
    /// </summary>
    public interface ILogicalUnit : IDisposable
    {
        string Id { get; set; }

        string FunctionName { get; set; }

        string SourceCode { get; set; }

        string ParsedCode { get; }

        string DefaultCode { get; }

        string FunctionHeader { get; }

        string ErrorMessage { get; set; }

        int Line { get; set; }

        object CompiledObject { get; set; }

        Dictionary<string, string> ScreenTagsDic { get; set; }

        Dictionary<string, Type> UnitObjects { get; set; }

        Dictionary<Type, List<string>> uPropAndMethods { get; set; }

        bool HasTagExpression { get; }

        bool IsSubscribed { get; }

        bool IsServiceLogic { get; set; }

        bool AddressesITag { get; set; }

        IEngine Engine { get; }

        IEvent Event { get; }

        event ParseLineHandler ParseLineEvent;

        void RegisterOnParseLineEvent(ParseLineHandler handler);

        void UnregisterOnParseLineEvent(ParseLineHandler handler);

        object Execute(params object[] lst);

        T Execute<T>(object[] lst = null);

        void Subscribe(IEngine eng, object obj, int id, bool activate);

        void UpdateRegisteredEvents(object[] lst, bool forceSendProperties);

        void resetParsedCode();
    }
}
