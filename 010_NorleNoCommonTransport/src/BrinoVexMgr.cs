/*
 * Keeps a registry of channel managers and target providers, and raises one hardware-changed
 * notification whenever a manager joins or leaves or one of its channels is added or removed. It
 * also builds a target object for a silicon ID on a channel. The manager and provider lists are
 * copy-on-write under one lock, so a reader holding a reference iterates a stable snapshot. Target
 * creation tries bus transports first, then known devices, then user-defined devices from a
 * temporary list followed by saved settings, and finally falls back to an unknown target.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.Threading;

namespace NorleNo.Common.Transport
{
		public class BrinoVexMgr : IDisposable
		{
				#region overrides

				#region IDisposable methods

				public void Dispose()
				{
						Dispose(true);

						GC.SuppressFinalize(this);
				}

				/// <summary>
				/// Only the user path does work: it drops all hardware-changed handlers and swaps
				/// both lists for empty arrays, so later Contains and copy calls still find a
				/// non-null list. The finalizer path touches nothing.
				/// </summary>
				protected virtual void Dispose(bool wasUser)
				{
						if (wasUser)
						{
								lock (m_lock)
								{
										m_hwChangedHandlers = null;
										m_channelMgrs = new ICyChannelMgr[0];
										m_providers = new ICyTargetProvider[0];
								};
						}
				}

				~BrinoVexMgr()
				{
						Dispose(false);
				}

				#endregion

				#endregion

				/// <summary>
				/// The list is replaced rather than mutated, so snapshots already handed out by
				/// ChannelManagers stay unchanged. Events are wired and the notification raised
				/// outside the lock, and only when the manager was new, so adding a duplicate does
				/// nothing.
				/// </summary>
				public void AddChannelMgr(ICyChannelMgr mgr)
				{
						bool bChanged = false;
						lock (m_lock)
						{
								if (!m_channelMgrs.Contains(mgr))
								{
										bChanged = true;
										m_channelMgrs = new List<ICyChannelMgr>(m_channelMgrs) { mgr };
								}
						}

						if (bChanged)
						{
								mgr.ChannelAddedEvent += hw_ChannelAddedEvent;
								mgr.ChannelRemovedEvent += hw_ChannelRemovedEvent;
								DoHardwareChanged();
						}
				}

				public void RemoveChannelMgr(ICyChannelMgr mgr)
				{
						bool bChanged = false;

						// Handlers are detached before the membership check, so they are removed
						// even when the manager is not in the list. In that case no notification
						// is raised.
						mgr.ChannelAddedEvent -= hw_ChannelAddedEvent;
						mgr.ChannelRemovedEvent -= hw_ChannelRemovedEvent;

						List<ICyChannelMgr> lst;
						lock (m_lock)
						{
								lst = new List<ICyChannelMgr>(m_channelMgrs);
								if (lst.Remove(mgr))
								{
										bChanged = true;
										m_channelMgrs = lst;
								}
						}

						if (bChanged)
						{
								DoHardwareChanged();
						}
				}

				private readonly object m_lock = new object();

				public event EventHandler HardwareChanged
				{
						add
						{
								lock (m_lock)
								{
										m_hwChanged += value;
								}
						}

						remove
						{
								lock (m_lock)
								{
										m_hwChanged -= value;
								}
						}
				}

				/// <summary>
				/// Backing store for the public event. The public accessors already take m_lock,
				/// and each accessor here also retries its combine or remove until no other thread
				/// has swapped the delegate in between.
				/// </summary>
				private event EventHandler m_hwChanged
				{
						add
						{
								// Lock-free update: retries until no other thread replaced m_hwChangedHandlers
								// between the read and the CompareExchange.
								var lst = m_hwChangedHandlers;
								EventHandler o;
								do
								{
										o = lst;
										var lst2 = (EventHandler)Delegate.Combine(o, value);
										lst = System.Threading.Interlocked.CompareExchange(ref m_hwChangedHandlers, lst2, o);
								} while (lst != o);
						}

						remove
						{
								var lst = m_hwChangedHandlers;
								EventHandler o;
								do
								{
										o = lst;
										var lst2 = (EventHandler)Delegate.Remove(o, value);
										lst = System.Threading.Interlocked.CompareExchange(ref m_hwChangedHandlers, lst2, o);
								} while (lst != o);
						}
				}

				private EventHandler m_hwChangedHandlers;

				public BrinoVexMgr()
				{
						m_channelMgrs = new ICyChannelMgr[0];
						m_providers = new ICyTargetProvider[0];
						m_temporaryUserDefinedDevices = new List<CySavedDevice>();
				}

				/// <summary>
				/// Returns the current list reference without copying it. Because writers always
				/// install a new list, callers can enumerate it after the lock is released.
				/// </summary>
				public IEnumerable<ICyChannelMgr> ChannelManagers
				{
						get
						{
								lock (m_lock)
								{
										return m_channelMgrs;
								}
						}
				}

				private IList<ICyChannelMgr> m_channelMgrs;
				private IList<ICyTargetProvider> m_providers;

				private IList<CySavedDevice> m_temporaryUserDefinedDevices;

				/// <summary>
				/// Lazy sequence: temporary devices come first, then saved devices from settings,
				/// and settings are re-read on every enumeration. A temporary device therefore
				/// shadows a saved one with the same ID wherever the first match is used.
				/// </summary>
				private IEnumerable<CySavedDevice> UserDefinedDevices
				{
						get
						{
								foreach (CySavedDevice dev in m_temporaryUserDefinedDevices)
								{
										yield return dev;
								}

								IEnumerable<CySavedDevice> saved = CyApp.AquireSettings<CySavedDevicesSettings>().SavedDevices;
								if (saved != null)
								{
										foreach (CySavedDevice dev in saved)
										{
												yield return dev;
										}
								}
						}
				}

				private IEnumerable<ICyTargetProvider> Providers
				{
						get
						{
								lock (m_lock)
								{
										return m_providers;
								}
						}
				}

				public void RegisterTargetProvider(ICyTargetProvider provider)
				{
						lock (m_lock)
						{
								if (!m_providers.Contains(provider))
								{
										m_providers = new List<ICyTargetProvider>(m_providers) { provider };
								}
						}
				}

				/// <summary>
				/// Always installs a fresh copy, even when the provider was not registered.
				/// </summary>
				public void UnRegisterTargetProvider(ICyTargetProvider provider)
				{
						lock (m_lock)
						{
								var lst = new List<ICyTargetProvider>(m_providers);
								lst.Remove(provider);
								m_providers = lst;
						}
				}

				/// <summary>
				/// Transports are checked in a fixed order, and the first hit wins. SPI and I2C
				/// ignore the silicon ID. JTAG and SWD need a known device. User-defined devices
				/// follow, then CyUnknownTarget. For example, a JTAG channel with an ID that is not
				/// known but is saved as a user device yields a CyUnsupportedJtagTarget.
				/// </summary>
				public IBrinoVexTarget CreateTarget(uint siliconId, IBrinoVexChannel channel)
				{
						IBrinoVexTarget result = null;

						if (result == null && channel.IsTransportActive<ICySpiChannel>())
						{
								result = new CySpiBus((ICySpiChannel)channel);
						}

						if (result == null && channel.IsTransportActive<ICyI2cChannel>())
						{
								result = new CyI2cBus((ICyI2cChannel)channel);
						}

						if (result == null && channel.IsTransportActive<ICyJtagChannel>() && CyKnownDevices.IsKnownDevice(siliconId))
						{
								result = CyKnownDevices.GetJtagTargetInstance((ICyJtagChannel)channel, siliconId);
						}

                        if (result == null && channel.IsTransportActive<ICySwdChannel>() && CyKnownDevices.IsKnownDevice(siliconId) )
						{
								result = CyKnownDevices.GetSwdTargetInstance((ICySwdChannel)channel, siliconId);
						}

						if (result == null && IsUserDefinedTarget(siliconId))
						{
								result = InstantiateUserDefinedTarget(siliconId, channel);
						}

						if (result == null)
						{
								result = new CyUnknownTarget(siliconId, channel);
						}

						return result;
				}

				/// <summary>
				/// Only the first target's channel decides whether refinement runs, so all targets
				/// are assumed to share a JTAG or SWD channel. Every provider then gets the same
				/// list, in registration order.
				/// </summary>
				public void TryRefineTargets(IList<IBrinoVexTarget> targets)
				{
						if (targets.Count == 0)
						{
								return;
						}

						IBrinoVexChannel basechan = targets[0].Channel;
						if (!basechan.IsTransportActive<ICyJtagChannel>() && !basechan.IsTransportActive<ICySwdChannel>() )
						{
								return;
						}

						foreach (ICyTargetProvider prov in Providers)
						{
								prov.TryRefineTargets(targets);
						}
				}

				private void hw_ChannelRemovedEvent(object sender, EventArgs e)
				{
						DoHardwareChanged();
				}

				private void hw_ChannelAddedEvent(object sender, EventArgs e)
				{
						DoHardwareChanged();
				}

				private void DoHardwareChanged()
				{
						// Reads the handler field directly rather than through the event, so
						// handlers registered through HardwareChanged are invoked.
						CyBasic.RaiseEvent(m_hwChangedHandlers, this, EventArgs.Empty);
				}

				private bool IsUserDefinedTarget(uint siliconId)
				{
						foreach (CySavedDevice dev in UserDefinedDevices)
						{
								if (dev.ID == siliconId)
								{
										return true;
								}
						}

						return false;
				}

				/// <summary>
				/// Returns on the first device with a matching ID whose transport is active. If
				/// that device matches none of the five transports, the loop moves on to later
				/// devices with the same ID, and it returns null if none fits. For JTAG, IrSize
				/// comes from the saved device.
				/// </summary>
				private CyUnsupportedTarget InstantiateUserDefinedTarget(uint siliconId, IBrinoVexChannel channel)
				{
						foreach (CySavedDevice dev in UserDefinedDevices)
						{
								if (dev.ID == siliconId)
								{
										if (channel.IsTransportActive<ICyJtagChannel>())
										{
												CyUnsupportedTarget result = new CyUnsupportedJtagTarget((object)channel as ICyJtagChannel, dev.Name, siliconId, (int)dev.JTAG.IrSize);

												return result;
										}

                                        else if (channel.IsTransportActive<ICySwdChannel>())
										{
												CyUnsupportedTarget result = new CyUnsupportedSwdTarget(channel, dev.Name, siliconId);

												return result;
										}
                                        else if (channel.IsTransportActive<ICySwvChannel>())
										{
												CyUnsupportedTarget result = new CyUnsupportedSwvTarget(channel, dev.Name, siliconId);

												return result;
										}
                                        else if (channel.IsTransportActive<ICyIsspChannel>())
										{
												CyUnsupportedTarget result = new CyUnsupportedIsspTarget(channel, dev.Name, siliconId);

												return result;
										}
                                        else if (channel.IsTransportActive<ICyI2cChannel>())
                                        {
                                            CyUnsupportedTarget result = new CyUnsupportedI2cTarget(channel, dev.Name, siliconId);

                                            return result;
                                        }
								}
						}

						return null;
				}

				public void AddUserDefinedDevice(CySavedDevice device, bool addToSettingsFile)
				{
						// When the settings list is null, a new list is built here and is only
						// persisted if addToSettingsFile is set. The temporary list is edited in
						// place.
						IList<CySavedDevice> devs = addToSettingsFile ? CyApp.AquireSettings<CySavedDevicesSettings>().SavedDevices : m_temporaryUserDefinedDevices;
						if (devs == null)
						{
								devs = new List<CySavedDevice>();
						}

						// An existing entry with the same ID is replaced. For example, with IDs
						// [5, 7] and a new ID of 7, index 1 is replaced, the loop breaks at i = 1,
						// and 1 differs from Count 2, so nothing is appended.
						int i = 0;
						for (; i < devs.Count; i++)
						{
								if (devs[i].ID == device.ID)
								{
										devs[i] = device;
										break;
								}
						}
						if (i == devs.Count)
						{
								devs.Add(device);
						}

						if (addToSettingsFile)
						{
								// A copy is assigned back so that a newly created list also
								// reaches settings before Save writes it out.
								CyApp.AquireSettings<CySavedDevicesSettings>().SavedDevices = new List<CySavedDevice>(devs);
								CyApp.AquireSettings<CySavedDevicesSettings>().Save();
						}
				}
		}
}
