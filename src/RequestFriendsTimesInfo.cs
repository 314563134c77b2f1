using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// When leaves were last sent to each friend and last asked from each friend. Leaves are daily, so a friend can be
/// sent leaves once a day and asked once a day, each counted from the last time.
/// </summary>
public class RequestFriendsTimesInfo
{
    private const long kPeriodSeconds = 24 * 60 * 60;

    // Per friend id: unix seconds of the last send and of the last ask, 0 when never.
    private readonly Dictionary<string, long[]> _times = new Dictionary<string, long[]>();

    /// <summary>
    /// Reads the string SaveToString wrote: "id:send:ask" entries separated by ';'. Null or empty means no times yet.
    /// </summary>
    public RequestFriendsTimesInfo(string saved)
    {
        if (string.IsNullOrEmpty(saved))
            return;

        foreach (string entry in saved.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = entry.Split(':');
            _times[parts[0]] = new[] { long.Parse(parts[1]), long.Parse(parts[2]) };
        }
    }

    public bool UserCanSend(string id)
    {
        return PeriodPassed(id, 0);
    }

    public bool UserCanAsk(string id)
    {
        return PeriodPassed(id, 1);
    }

    public void MarkSentNow(string id)
    {
        MarkNow(id, 0);
    }

    public void MarkAskNow(string id)
    {
        MarkNow(id, 1);
    }

    public string SaveToString()
    {
        return string.Join(";", _times.Select(t => t.Key + ":" + t.Value[0] + ":" + t.Value[1]));
    }

    private bool PeriodPassed(string id, int kind)
    {
        long[] times;
        return !_times.TryGetValue(id, out times) || Now() - times[kind] >= kPeriodSeconds;
    }

    private void MarkNow(string id, int kind)
    {
        if (!_times.ContainsKey(id))
            _times[id] = new long[2];
        _times[id][kind] = Now();
    }

    private static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
