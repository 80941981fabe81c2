/*
 * Describes a disposable channel manager that exposes its channels, a Guid, a simulation flag, a
 * settings file path, a serialized form, and events for channels being added or removed.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Transport
{
    public interface ICyChannelMgr : IDisposable
    {
        string Serialize { get; }

        Guid Guid { get;  }

        bool IsSimulation { get; }

        IEnumerable<IBrinoVexChannel> Channels { get; }

        string SettingsFilePath { get; }

        event EventHandler<EventArgs> ChannelAddedEvent;
        event EventHandler<EventArgs> ChannelRemovedEvent;
    }
}
