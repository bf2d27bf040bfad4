using System;
using System.Collections.Generic;
using Kernel.History;
using Kernel.Tag;

namespace ZentaDex.Libs
{
    // The callbacks the libraries hand their work to, written from their callers: the viewer registers
    // the stop and disconnect of SVApplications, the history engine (035 HistoryEngine.DocumentLoading.cs) those of
    // SVHistory.

    /// <summary>Stops the viewer (SVApplications.StopViewer); true when it stops.</summary>
    public delegate bool StopViewerHandler();

    /// <summary>Disconnects the viewer (SVApplications.DisconnectViewer); true when it disconnects.</summary>
    public delegate bool DisconnectViewerHandler();

    /// <summary>Loads a tag's history from a start point into a target tag (SVHistory.LoadHistoryToTag).</summary>
    public delegate void LoadHistoryToTagHandler(DateTime startPoint, int daysCount, string sourceTag, long numberOfValues, ITypeString targetTag);

    /// <summary>Reads the history of one tag (SVHistory.getTagHistory).</summary>
    public delegate HistoryItem[] GetHistoryHandler(string tagName, DateTime start, DateTime end, long interval);

    /// <summary>Reads the history of several tags (SVHistory.getTagsHistory).</summary>
    public delegate HistoryItem[] GetHistorisHandler(List<string> tagsName, DateTime start, DateTime end, long interval);
}
