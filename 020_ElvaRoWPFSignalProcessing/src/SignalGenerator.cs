/*
 * A WPF element that exposes signal-generation settings as dependency properties and hands each
 * property change to a SignalGeneratorM backend, which produces the samples. Six
 * ObservableCollections of waveform components are mirrored into the backend's lists in three
 * ways. Assigning a collection property rebuilds that kind's list, CollectionChanged handlers add
 * or remove single entries, and a component's PropertyChanged rebuilds its kind's list, with the
 * handler edits made under m_backend.m_lockComps. Backend events are relayed through this
 * element's own DataGenerated, Started and Stopped events, which consumers join directly or
 * through Connect and Disconnect. Start and StopRequest only toggle IsGeneratorEnabled, whose
 * change callback starts or stops the backend.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// @defgroup tools Signal Tools
    /// Signal tools control group.

    ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/NETControlDoc/*' />
    ///@ingroup tools
    public sealed class SignalGenerator : FrameworkElement, IDataSource
    {
        #region Dependency Properties

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformSinesProperty/*' />
        public static readonly DependencyProperty WaveformSinesProperty =
            DependencyProperty.Register(yrumn.vblqh(26139), typeof(ObservableCollection<SineComponent>), typeof(SignalGenerator),
                new PropertyMetadata(new PropertyChangedCallback(OnWaveformSinesChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformSquaresProperty/*' />
        public static readonly DependencyProperty WaveformSquaresProperty =
            DependencyProperty.Register(yrumn.vblqh(26145), typeof(ObservableCollection<SquareComponent>), typeof(SignalGenerator),
                new PropertyMetadata(new PropertyChangedCallback(OnWaveformSquaresChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformTrianglesProperty/*' />
        public static readonly DependencyProperty WaveformTrianglesProperty =
            DependencyProperty.Register(yrumn.vblqh(27080), typeof(ObservableCollection<TriangleComponent>), typeof(SignalGenerator),
                new PropertyMetadata(new PropertyChangedCallback(OnWaveformTrianglesChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformRandomNoisesProperty/*' />
        public static readonly DependencyProperty WaveformRandomNoisesProperty =
            DependencyProperty.Register(yrumn.vblqh(27110), typeof(ObservableCollection<RandomNoiseComponent>), typeof(SignalGenerator),
                new PropertyMetadata(new PropertyChangedCallback(OnWaveformRandomNoisesChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformFrequencySweepSinesProperty/*' />
        public static readonly DependencyProperty WaveformFrequencySweepSinesProperty =
            DependencyProperty.Register(yrumn.vblqh(26899), typeof(ObservableCollection<FrequencySineSweepComponent>), typeof(SignalGenerator),
                new PropertyMetadata(new PropertyChangedCallback(OnWaveformFrequencySweepSinesChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformAmplitudeSweepSinesProperty/*' />
        public static readonly DependencyProperty WaveformAmplitudeSweepSinesProperty =
            DependencyProperty.Register(yrumn.vblqh(26935), typeof(ObservableCollection<AmplitudeSineSweepComponent>), typeof(SignalGenerator),
                new PropertyMetadata(new PropertyChangedCallback(OnWaveformAmplitudeSweepSinesChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/FactorProperty/*' />
        public static readonly DependencyProperty FactorProperty =
            DependencyProperty.Register(yrumn.vblqh(26923), typeof(double), typeof(SignalGenerator),
                new PropertyMetadata(SignalGeneratorM.DefaultFactor, new PropertyChangedCallback(OnFactorChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/IsGeneratorEnabledProperty/*' />
        public static readonly DependencyProperty IsGeneratorEnabledProperty =
            DependencyProperty.Register(yrumn.vblqh(26962), typeof(bool?), typeof(SignalGenerator),
                new PropertyMetadata(false, new PropertyChangedCallback(OnIsGeneratorEnabledChanged), new CoerceValueCallback(CoerceIsGeneratorEnabled)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/SamplingFrequencyProperty/*' />
        public static readonly DependencyProperty SamplingFrequencyProperty =
            DependencyProperty.Register(yrumn.vblqh(26945), typeof(int), typeof(SignalGenerator),
                new PropertyMetadata(SignalGeneratorM.DefaultSamplingFrequency, new PropertyChangedCallback(OnSamplingFrequencyChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/MultiCoreProcessingProperty/*' />
        public static readonly DependencyProperty MultiCoreProcessingProperty =
            DependencyProperty.Register(yrumn.vblqh(27007), typeof(bool), typeof(SignalGenerator),
                new PropertyMetadata(true, new PropertyChangedCallback(OnMultiCoreProcessingChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/GeneratorNameProperty/*' />
        public static readonly DependencyProperty GeneratorNameProperty =
            DependencyProperty.Register(yrumn.vblqh(26987), typeof(string), typeof(SignalGenerator),
                new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnGeneratorNameChanged)));
        
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/OutputIntervalProperty/*' />
        public static readonly DependencyProperty OutputIntervalProperty =
            DependencyProperty.Register(yrumn.vblqh(28317), typeof(int), typeof(SignalGenerator),
                new PropertyMetadata(SignalGeneratorM.DefaultOutputInterval, new PropertyChangedCallback(OnOutputIntervalChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/MasterGeneratorProperty/*' />
        public static readonly DependencyProperty MasterGeneratorProperty =
            DependencyProperty.Register(yrumn.vblqh(28300), typeof(SignalGenerator), typeof(SignalGenerator),
                new PropertyMetadata(null, new PropertyChangedCallback(OnMasterGeneratorChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/ThreadTypeProperty/*' />
        public static readonly DependencyProperty ThreadTypeProperty =
            DependencyProperty.Register(yrumn.vblqh(28348), typeof(ThreadType), typeof(SignalGenerator),
                new PropertyMetadata(ThreadType.Thread, new PropertyChangedCallback(OnThreadTypeChanged)));

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/ThreadInvokingProperty/*' />
        public static readonly DependencyProperty ThreadInvokingProperty =
            DependencyProperty.Register(yrumn.vblqh(28323), typeof(bool), typeof(SignalGenerator),
                new PropertyMetadata(false, new PropertyChangedCallback(OnThreadInvokingChanged)));

        #endregion

        #region Events

        /// Describes the event handler for DataGenerated event of the SignalGenerator instance.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/DataGeneratedEvent/*' />
        public event DataGeneratedEventHandler DataGenerated;

        /// Describes the event handler for Started event of the SignalGenerator instance.
       ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/StartedEvent/*' />
        public event StartedEventHandler Started;

        /// Describes the event handler for Stopped event of the SignalGenerator instance.
      ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/StoppedEvent/*' />
        public event StoppedEventHandler Stopped;

        #endregion

        #region Fields
        /// <summary>
        /// Maps each connected target to the three handlers passed to Connect, kept in the fixed
        /// order DataGenerated, Started, Stopped. Disconnect depends on that order when it reads
        /// positions 0, 1 and 2 back out.
        /// </summary>
        private Dictionary<object, List<System.Delegate>> m_mtargets;
        /// <summary>
        /// The backend that holds the component lists, the lock m_lockComps and the settings
        /// fields. Every property change callback in this class writes one of its members.
        /// </summary>
        private SignalGeneratorM m_backend;

        #endregion

        #region Constructors

        /// <summary>
        /// Each instance gets its own backend and six empty component collections, each with its
        /// change handler already attached.
        /// </summary>
        public SignalGenerator()
        {
            m_mtargets = new Dictionary<object, List<System.Delegate>>();
            // This must come before the Waveform assignments below. Each assignment raises the
            // matching OnWaveform...Changed callback, which writes through obj.m_backend, so a
            // null backend at that point would throw.
            m_backend = new SignalGeneratorM();
            // The backend's three events are relayed by Backend_DataGenerated, Backend_Started and
            // Backend_Stopped, which raise this element's events of the same names.
            m_backend.DataGenerated += Backend_DataGenerated;
            m_backend.Started += Backend_Started;
            m_backend.Stopped += Backend_Stopped;

            // The registered default of this property is null, so assigning a new collection is a
            // change. OnWaveformRandomNoisesChanged therefore runs and gives the backend an empty
            // random noise list before any item exists.
            WaveformRandomNoises = new ObservableCollection<RandomNoiseComponent>();
            // The handler is attached after the assignment. From here on, Add, Remove and Reset
            // actions on this collection are mirrored item by item into the backend list.
            WaveformRandomNoises.CollectionChanged += WaveformRandomNoises_CollectionChanged;

            // The other five kinds follow the same assign-then-subscribe order. Their relative
            // order does not matter, because each callback and handler writes a separate backend
            // list.
            WaveformSines = new ObservableCollection<SineComponent>();
            WaveformSines.CollectionChanged += WaveformSines_CollectionChanged;

            WaveformSquares = new ObservableCollection<SquareComponent>();
            WaveformSquares.CollectionChanged += WaveformSquares_CollectionChanged;

            WaveformTriangles = new ObservableCollection<TriangleComponent>();
            WaveformTriangles.CollectionChanged += WaveformTriangles_CollectionChanged;

            WaveformAmplitudeSweepSines = new ObservableCollection<AmplitudeSineSweepComponent>();
            WaveformAmplitudeSweepSines.CollectionChanged += WaveformAmplitudeSweepSines_CollectionChanged;

            WaveformFrequencySweepSines = new ObservableCollection<FrequencySineSweepComponent>();
            WaveformFrequencySweepSines.CollectionChanged += WaveformFrequencySweepSines_CollectionChanged;
        }
        /// <summary>
        /// Runs when the garbage collector finalizes the element. It empties the target map,
        /// detaches this element from the backend's three events and drops every subscriber of its
        /// own events.
        /// </summary>
        ~SignalGenerator()
        {
            if (m_mtargets != null)
            {
                m_mtargets.Clear();
                m_mtargets =null;
            }
            if (m_backend != null)
            {
                // Removing the same method groups that the constructor added takes these handlers
                // off the backend's events.
                m_backend.DataGenerated -= Backend_DataGenerated;
                m_backend.Started -= Backend_Started;
                m_backend.Stopped -= Backend_Stopped;
                m_backend = null;
            }

            // Assigning null to the field-like events discards all handlers at once, including
            // those added through Connect.
            DataGenerated = null;
            Started = null;
            Stopped = null;
          
        }

        #endregion

        #region Public implementation - IDataSource

        /// <summary>
        /// Joins the given handlers to this element's events and records them under target. If all
        /// three handlers are null, nothing is recorded and false is returned. A null handler next
        /// to non-null ones is still stored, and adding null to an event has no effect.
        /// Dictionary.Add throws ArgumentException when the same target is connected twice, and
        /// ArgumentNullException for a null target.
        /// </summary>
        public bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped)
        {
            if ((dataGenerated == null) && (started == null) && (stopped == null))
                return false;
            else
            {
                // The list position matters: Disconnect casts item[0], item[1] and item[2] to the
                // three handler types in exactly this order.
                m_mtargets.Add(target, new List<System.Delegate> { dataGenerated, started, stopped });

                // Handlers joined here run on whichever thread Backend_DataGenerated,
                // Backend_Started or Backend_Stopped uses to raise the events.
                DataGenerated += dataGenerated;
                Started += started;
                Stopped += stopped;

                return true;
            }
        }

        /// <summary>
        /// Removes the record for target and detaches the exact delegates that Connect stored.
        /// Returns false when target was never connected. A null target makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public bool Disconnect(object target)
        {
            if (m_mtargets.ContainsKey(target))
            {
                List<System.Delegate> item = m_mtargets[target];
                // The entry leaves the map before the handlers are detached. If one delegate was
                // joined for two targets, each removal takes off a single occurrence, so the other
                // target's subscription stays in place.
                m_mtargets.Remove(target);


                // A null delegate stored by Connect casts to null, and removing null from an event
                // leaves it unchanged.
                DataGenerated -= item[0] as DataGeneratedEventHandler;
                Started -= item[1] as StartedEventHandler;
                Stopped -= item[2] as StoppedEventHandler;

                return true;
            }

            return false;
        }

        public void Start()
        {
            // This goes through the dependency property, so OnIsGeneratorEnabledChanged starts the
            // backend. WPF raises no change callback when the value is already true, so repeated
            // calls do not call StartMe again. Like any SetValue, it must run on the element's UI
            // thread.
            IsGeneratorEnabled = true;
        }

        public void StopRequest()
        {
            // This takes the same path. The callback calls RequestStop when the value becomes false, and
            // it has the same UI-thread requirement.
            IsGeneratorEnabled = false;
        }

        /// <summary>
        /// Forwards straight to the backend and returns its jagged array. This method reads no
        /// dependency property, needs no Start call and does not raise DataGenerated itself.
        /// </summary>
        public double[][] GenerateBlock(int sampleCount)
        {
            return m_backend.GenerateBlock(sampleCount);
        }

        #endregion


                /// <include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/SetDeploymentKeyMethod/*' />        
        public static void SetDeploymentKey(string deploymentKey) 
        {
            // A static forward to the backend class, so it can be called before any
            // SignalGenerator instance exists.
            SignalGeneratorM.SetDeploymentKey(deploymentKey);
        }

        /// <include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/SetUwpDeveloperKeyMethod/*' />  
        public static void SetUwpDeveloperKey(string uwpdeveloperkey)
        {
            // The same static forwarding, for the second key setter.
            SignalGeneratorM.SetUwpDeveloperKey(uwpdeveloperkey);
        }
        #region DependencyProperty event handlers and callbacks

        /// <summary>
        /// Mirrors WaveformFrequencySweepSines into the backend list m_listFrequencySweepSineComponents. Items of any other type
        /// are skipped by the as-cast.
        /// </summary>
        private void WaveformFrequencySweepSines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // e.NewItems holds every item added in this action. Each item of the right
                    // type gets a backend entry and a PropertyChanged subscription.
                    foreach (object item in e.NewItems)
                    {
                        FrequencySineSweepComponent pm = item as FrequencySineSweepComponent;
                        if (pm != null)
                        {
                            // Backend list edits in the collection handlers and
                            // Component_PropertyChanged are made under m_backend.m_lockComps.
                            lock (m_backend.m_lockComps)
                            {
                                // The backend receives a new instance built from pm, not pm
                                // itself. Later edits to pm therefore reach the backend only when
                                // Component_PropertyChanged rebuilds the list.
                                m_backend.m_listFrequencySweepSineComponents.Add(new FrequencySineSweepComponent(pm));
                            }
                            // The subscription happens outside the lock, which guards only the
                            // backend list.
                            pm.PropertyChanged += Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        var component = item as FrequencySineSweepComponent;
                        if (component != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                var list = m_backend.m_listFrequencySweepSineComponents;
                                int count = list.Count;
                                // Removal matches by Id, not by reference, because the backend
                                // holds its own instances. Each removed UI item takes out at most
                                // the first backend entry with that Id.
                                for (int i = 0; i < count; i++)
                                {
                                    if (list[i].Id == component.Id)
                                    {
                                        list.RemoveAt(i);
                                        // The break also keeps i inside the list. For example,
                                        // with count 3 and a match at index 1, RemoveAt leaves two
                                        // entries, and continuing to i = 2 would read past the
                                        // end, since count was taken before the removal.
                                        break;
                                    }
                                }
                            }
                            component.PropertyChanged -= Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset gives no OldItems, so this loop walks whatever the collection holds
                    // when the event arrives, then empties the backend list.
                    foreach (FrequencySineSweepComponent pm in WaveformFrequencySweepSines)
                    {
                        pm.PropertyChanged -= Component_PropertyChanged;
                    }

                    lock (m_backend.m_lockComps)
                    {
                        m_backend.m_listFrequencySweepSineComponents.Clear();
                    }
                    break;
                // Replace and Move leave both the backend list and the item subscriptions
                // unchanged.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// Same pattern as WaveformFrequencySweepSines_CollectionChanged: amplitude sweep items are
        /// mirrored into m_listAmplitudeSweepSineComponents under m_lockComps, removal matches by Id, and Reset clears the list.
        /// </summary>
        private void WaveformAmplitudeSweepSines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        AmplitudeSineSweepComponent pm = item as AmplitudeSineSweepComponent;
                        if (pm != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                // As with the other kinds, the stored entry is a separate instance
                                // built from pm, appended to the end of the backend list.
                                m_backend.m_listAmplitudeSweepSineComponents.Add(new AmplitudeSineSweepComponent(pm));
                            }
                            pm.PropertyChanged += Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        var component = item as AmplitudeSineSweepComponent;
                        if (component != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                var list = m_backend.m_listAmplitudeSweepSineComponents;
                                // If no backend entry has this Id, the loop ends without a change,
                                // and the UI item is still detached below.
                                int count = list.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    if (list[i].Id == component.Id)
                                    {
                                        list.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            component.PropertyChanged -= Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (AmplitudeSineSweepComponent pm in WaveformAmplitudeSweepSines)
                    {
                        pm.PropertyChanged -= Component_PropertyChanged;
                    }

                    lock (m_backend.m_lockComps)
                    {
                        m_backend.m_listAmplitudeSweepSineComponents.Clear();
                    }
                    break;
                // A replaced amplitude sweep item therefore keeps its old backend entry and its
                // old subscription.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// Same pattern, mirroring random noise items into m_listWaveFormRandomNoiseComponents.
        /// </summary>
        private void WaveformRandomNoises_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        // The as-cast gives null for items of another type. Those items get no
                        // backend entry and no PropertyChanged subscription.
                        RandomNoiseComponent pm = item as RandomNoiseComponent;
                        if (pm != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                m_backend.m_listWaveFormRandomNoiseComponents.Add(new RandomNoiseComponent(pm));
                            }
                            pm.PropertyChanged += Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        var component = item as RandomNoiseComponent;
                        if (component != null)
                        {
                            // The lock is taken once per removed item, so another holder of
                            // m_lockComps can run between removals within a single multi-item
                            // Remove.
                            lock (m_backend.m_lockComps)
                            {
                                var list = m_backend.m_listWaveFormRandomNoiseComponents;
                                int count = list.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    if (list[i].Id == component.Id)
                                    {
                                        list.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            component.PropertyChanged -= Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Each element is cast to RandomNoiseComponent by the foreach. The loop reads
                    // the current collection contents, because a Reset action carries no OldItems.
                    foreach (RandomNoiseComponent pm in WaveformRandomNoises)
                    {
                        pm.PropertyChanged -= Component_PropertyChanged;
                    }

                    lock (m_backend.m_lockComps)
                    {
                        m_backend.m_listWaveFormRandomNoiseComponents.Clear();
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// Same pattern, mirroring sine items into m_listWaveFormSineComponents.
        /// </summary>
        private void WaveformSines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        // Same add path for sines: copy into the backend under the lock, then
                        // subscribe.
                        SineComponent pm = item as SineComponent;
                        if (pm != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                // Add always appends to the end of the backend list and ignores
                                // e.NewStartingIndex. An Insert at index 0 therefore puts the new
                                // entry last until Component_PropertyChanged rebuilds the list in
                                // UI order.
                                m_backend.m_listWaveFormSineComponents.Add(new SineComponent(pm));
                            }
                            pm.PropertyChanged += Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        var component = item as SineComponent;
                        if (component != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                // Same Id search as the other kinds; the break right after
                                // RemoveAt keeps the index within the shortened list.
                                var list = m_backend.m_listWaveFormSineComponents;
                                int count = list.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    if (list[i].Id == component.Id)
                                    {
                                        list.RemoveAt(i);
                                        break;
                                    }
                                }
                            }

                            // Detaching happens after the lock is released, so no event-handler
                            // work runs while m_lockComps is held.
                            component.PropertyChanged -= Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Same Reset order for sines: unsubscribe from the current items, then clear
                    // the backend list under the lock.
                    foreach (SineComponent pm in WaveformSines)
                    {
                        pm.PropertyChanged -= Component_PropertyChanged;
                    }

                    lock (m_backend.m_lockComps)
                    {
                        m_backend.m_listWaveFormSineComponents.Clear();
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// Same pattern, mirroring square items into m_listWaveFormSquareComponents.
        /// </summary>
        private void WaveformSquares_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Same add path for squares; items that are not SquareComponent are passed
                    // over.
                    foreach (object item in e.NewItems)
                    {
                        SquareComponent pm = item as SquareComponent;
                        if (pm != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                // The square copy goes to the end of
                                // m_listWaveFormSquareComponents, wherever the item was inserted
                                // in the UI collection.
                                m_backend.m_listWaveFormSquareComponents.Add(new SquareComponent(pm));
                            }
                            pm.PropertyChanged += Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        var component = item as SquareComponent;
                        if (component != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                var list = m_backend.m_listWaveFormSquareComponents;
                                int count = list.Count;
                                // Only the first square entry with a matching Id is removed for
                                // each removed UI item.
                                for (int i = 0; i < count; i++)
                                {
                                    if (list[i].Id == component.Id)
                                    {
                                        list.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            component.PropertyChanged -= Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Square handlers come off whatever the collection holds at Reset time before
                    // the backend list is emptied.
                    foreach (SquareComponent pm in WaveformSquares)
                    {
                        pm.PropertyChanged -= Component_PropertyChanged;
                    }

                    lock (m_backend.m_lockComps)
                    {
                        m_backend.m_listWaveFormSquareComponents.Clear();
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// Same pattern, mirroring triangle items into m_listWaveFormTriangleComponents.
        /// </summary>
        private void WaveformTriangles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        // Same add path for triangles; items that are not TriangleComponent are
                        // passed over.
                        TriangleComponent pm = item as TriangleComponent;
                        if (pm != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                m_backend.m_listWaveFormTriangleComponents.Add(new TriangleComponent(pm));
                            }
                            pm.PropertyChanged += Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        var component = item as TriangleComponent;
                        if (component != null)
                        {
                            lock (m_backend.m_lockComps)
                            {
                                // Same Id-based removal for triangles; the list is read under the
                                // lock, so count and the indexes refer to the same list.
                                List<TriangleComponent> list = m_backend.m_listWaveFormTriangleComponents;
                                int count = list.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    if (list[i].Id == component.Id)
                                    {
                                        list.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            component.PropertyChanged -= Component_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Triangle handlers come off the current items before
                    // m_listWaveFormTriangleComponents is emptied.
                    foreach (TriangleComponent pm in WaveformTriangles)
                    {
                        pm.PropertyChanged -= Component_PropertyChanged;
                    }

                    lock (m_backend.m_lockComps)
                    {
                        m_backend.m_listWaveFormTriangleComponents.Clear();
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the whole backend list for the sender's component kind from the current UI
        /// collection, so the backend order follows the UI order. The new list is filled outside
        /// the lock, and only the reference swap happens under m_lockComps, which keeps the lock brief. A
        /// sender of any other type changes nothing.
        /// </summary>
        private void Component_PropertyChanged(object sender, System.EventArgs e)
        {
            // The type tests run in this order and only the first match runs. Each branch copies
            // every item of the matching UI collection, not just the changed one.
            if (sender is SineComponent)
            {
                var list = new List<SineComponent>();
                var changed = sender as SineComponent;
                foreach (SineComponent comp in WaveformSines)
                {
                    // Both branches build the copy the same way; the reference comparison only
                    // decides which variable is passed to the constructor.
                    if (ReferenceEquals(comp, changed))
                        list.Add(new SineComponent(changed));
                    else
                        list.Add(new SineComponent(comp));
                }
                // A reader that takes m_lockComps sees either the old list or the complete new
                // one, never a list in mid-build.
                lock (m_backend.m_lockComps)
                {
                    // Swapping in the rebuilt list also restores UI order for entries that an
                    // Insert had appended at the end.
                    m_backend.m_listWaveFormSineComponents = list;
                }
            }
            else if (sender is SquareComponent)
            {
                // Square branch: editing one square rebuilds all squares, so a collection of n
                // squares costs n new instances per property change.
                var list = new List<SquareComponent>();
                var changed = sender as SquareComponent;
                foreach (SquareComponent comp in WaveformSquares)
                {
                    if (ReferenceEquals(comp, changed))
                        list.Add(new SquareComponent(changed));
                    else
                        list.Add(new SquareComponent(comp));
                }
                lock (m_backend.m_lockComps)
                {
                    m_backend.m_listWaveFormSquareComponents = list;
                }
            }
            else if (sender is TriangleComponent)
            {
                // Triangle branch, rebuilt and swapped in the same way.
                var list = new List<TriangleComponent>();
                var changed = sender as TriangleComponent;
                foreach (TriangleComponent comp in WaveformTriangles)
                {
                    if (ReferenceEquals(comp, changed))
                        list.Add(new TriangleComponent(changed));
                    else
                        list.Add(new TriangleComponent(comp));
                }
                lock (m_backend.m_lockComps)
                {
                    m_backend.m_listWaveFormTriangleComponents = list;
                }
            }
            else if (sender is RandomNoiseComponent)
            {
                // Random noise branch, rebuilt and swapped in the same way.
                var list = new List<RandomNoiseComponent>();
                var changed = sender as RandomNoiseComponent;
                foreach (RandomNoiseComponent comp in WaveformRandomNoises)
                {
                    if (ReferenceEquals(comp, changed))
                        list.Add(new RandomNoiseComponent(changed));
                    else
                        list.Add(new RandomNoiseComponent(comp));
                }
                lock (m_backend.m_lockComps)
                {
                    m_backend.m_listWaveFormRandomNoiseComponents = list;
                }
            }
            else if (sender is AmplitudeSineSweepComponent)
            {
                // Amplitude sweep branch, rebuilt from WaveformAmplitudeSweepSines in the same
                // way.
                var list = new List<AmplitudeSineSweepComponent>();
                var changed = sender as AmplitudeSineSweepComponent;
                foreach (AmplitudeSineSweepComponent comp in WaveformAmplitudeSweepSines)
                {
                    if (ReferenceEquals(comp, changed))
                        list.Add(new AmplitudeSineSweepComponent(changed));
                    else
                        list.Add(new AmplitudeSineSweepComponent(comp));
                }
                lock (m_backend.m_lockComps)
                {
                    m_backend.m_listAmplitudeSweepSineComponents = list;
                }
            }
            else if (sender is FrequencySineSweepComponent)
            {
                // Frequency sweep branch, rebuilt from WaveformFrequencySweepSines in the same
                // way.
                var list = new List<FrequencySineSweepComponent>();
                var changed = sender as FrequencySineSweepComponent;
                foreach (FrequencySineSweepComponent comp in WaveformFrequencySweepSines)
                {
                    if (ReferenceEquals(comp, changed))
                        list.Add(new FrequencySineSweepComponent(changed));
                    else
                        list.Add(new FrequencySineSweepComponent(comp));
                }
                lock (m_backend.m_lockComps)
                {
                    m_backend.m_listFrequencySweepSineComponents = list;
                }
            }
        }

        /// <summary>
        /// Raises Stopped on the thread the backend used for its own event. Unlike DataGenerated,
        /// it is never sent through the Dispatcher.
        /// </summary>
        private void Backend_Stopped()
        {
            if (Stopped != null)
                Stopped();
        }

        /// <summary>
        /// Passes the backend's StartedEventArgs through unchanged, on the backend's raising
        /// thread.
        /// </summary>
        private void Backend_Started(StartedEventArgs args)
        {
            if (Started != null)
                Started(args);
        }

        /// <summary>
        /// Runs once per generated block. It calls m_backend.CheckLicense with this element, may
        /// replace the samples, then relays args to DataGenerated.
        /// </summary>
        private void Backend_DataGenerated(DataGeneratedEventArgs args)
        {
            int state;
            m_backend.CheckLicense(this,out state);

            // If any of the three checks fails, the samples are replaced with zero-filled arrays
            // of the same shape. For 2 channels of 100 samples, args.Samples becomes two new
            // 100-element arrays of 0.0. The arrays the backend produced are left as they were;
            // only the reference in args changes.
            if (!m_backend.m_bLicenseOk || state > 0 || m_backend.m_featureNumbers[14] == 0)
            { 
                int channelCount = args.Samples.Length;
                // The length of the first inner array is used for every channel, so at least one
                // channel is required here.
                int sampleCount = args.Samples[0].Length;
                args.Samples = new double[channelCount][];
                for (int i = 0; i < channelCount; i++)
                {
                    args.Samples[i] = new double[sampleCount];
                }
            }

            // With no subscribers, the block is dropped after the check above.
            if (DataGenerated != null)
            {
                // m_bThreadInvoking mirrors ThreadInvoking. When it is set, Dispatcher.Invoke runs the
                // handlers on this element's UI thread and blocks the raising thread until they
                // return. Otherwise the handlers run on whatever thread raised the backend event.
                if (m_backend.m_bThreadInvoking)
                {
                    Dispatcher.Invoke(DataGenerated, args);
                }
                else
                {
                    DataGenerated(args);
                }
            }
        }


        /// <summary>
        /// A non-null new master gets this backend through AddSlave. RemoveSlave on the old master is called
        /// only when the new value is null.
        /// </summary>
        private static void OnMasterGeneratorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // Example: changing MasterGenerator from null to A calls A's AddSlave with this
                // backend, and changing it back to null calls A's RemoveSlave.
                var master = e.NewValue as SignalGenerator;
                if (master != null)
                {
                    master.m_backend.AddSlave(obj.m_backend);
                }
                else
                {
                    master = e.OldValue as SignalGenerator;
                    if (master != null)
                    {
                        master.m_backend.RemoveSlave(obj.m_backend);
                    }
                }

                // Stores the master element itself, not its backend. It runs in both branches, so
                // clearing the property leaves m_masterGenerator null.
                obj.m_backend.m_masterGenerator = e.NewValue as SignalGenerator;
            }
        }
        /// <summary>
        /// This runs on every assignment of the collection property, including the ones in the
        /// constructor. It replaces m_listAmplitudeSweepSineComponents with instances built from the new collection's items.
        /// </summary>
        private static void OnWaveformAmplitudeSweepSinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // e.NewValue must be a non-null collection of this type, because the foreach below
                // enumerates it directly.
                var component = e.NewValue as ObservableCollection<AmplitudeSineSweepComponent>;
                var rt = new List<AmplitudeSineSweepComponent>();
                foreach (AmplitudeSineSweepComponent comp in component)
                {
                    rt.Add(new AmplitudeSineSweepComponent(comp));
                }
                // No CollectionChanged or PropertyChanged subscriptions are made here; those come
                // only from the constructor and the collection handlers.
                obj.m_backend.m_listAmplitudeSweepSineComponents = rt;
            }
        }
        /// <summary>
        /// Same as above for frequency sweeps, replacing m_listFrequencySweepSineComponents.
        /// </summary>
        private static void OnWaveformFrequencySweepSinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // The same non-null requirement applies to a new frequency sweep collection.
                var component = e.NewValue as ObservableCollection<FrequencySineSweepComponent>;
                var rt = new List<FrequencySineSweepComponent>();
                foreach (FrequencySineSweepComponent comp in component)
                {
                    rt.Add(new FrequencySineSweepComponent(comp));
                }
                obj.m_backend.m_listFrequencySweepSineComponents = rt;
            }
        }
        /// <summary>
        /// Same as above for squares, replacing m_listWaveFormSquareComponents.
        /// </summary>
        private static void OnWaveformSquaresChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // The square list is rebuilt in the new collection's order, one new instance per
                // item.
                var component = e.NewValue as ObservableCollection<SquareComponent>;
                var rt = new List<SquareComponent>();
                foreach (SquareComponent comp in component)
                {
                    rt.Add(new SquareComponent(comp));
                }
                obj.m_backend.m_listWaveFormSquareComponents = rt;
            }
        }
        /// <summary>
        /// Same as above for triangles, replacing m_listWaveFormTriangleComponents.
        /// </summary>
        private static void OnWaveformTrianglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // The triangle list is rebuilt in the new collection's order, one new instance per
                // item.
                var component = e.NewValue as ObservableCollection<TriangleComponent>;
                var rt = new List<TriangleComponent>();
                foreach (TriangleComponent comp in component)
                {
                    rt.Add(new TriangleComponent(comp));
                }
                obj.m_backend.m_listWaveFormTriangleComponents = rt;
            }
        }
        /// <summary>
        /// Same as above for random noise, replacing m_listWaveFormRandomNoiseComponents.
        /// </summary>
        private static void OnWaveformRandomNoisesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // An empty new collection leaves an empty random noise list, which is what the
                // constructor produces.
                var component = e.NewValue as ObservableCollection<RandomNoiseComponent>;
                var rt = new List<RandomNoiseComponent>();
                foreach (RandomNoiseComponent comp in component)
                {
                    rt.Add(new RandomNoiseComponent(comp));
                }
                obj.m_backend.m_listWaveFormRandomNoiseComponents = rt;
            }
        }
        /// <summary>
        /// Same as above for sines, replacing m_listWaveFormSineComponents.
        /// </summary>
        private static void OnWaveformSinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // The sine list is rebuilt in the new collection's order, one new instance per
                // item.
                var component = e.NewValue as ObservableCollection<SineComponent>;
                var rt = new List<SineComponent>();
                foreach (SineComponent comp in component)
                {
                    rt.Add(new SineComponent(comp));
                }
                obj.m_backend.m_listWaveFormSineComponents = rt;
            }
        }
        /// <summary>
        /// WPF calls this only on a change, not for the registered default true. Until
        /// MultiCoreProcessing is set, the backend keeps its own initial value of the flag.
        /// </summary>
        private static void OnMultiCoreProcessingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                obj.m_backend.m_bMultiCoreProcessing = (bool)e.NewValue;
            }
        }
        /// <summary>
        /// As with the other callbacks, nothing runs for the default false, so m_bThreadInvoking
        /// keeps the backend's initial value until ThreadInvoking is set.
        /// </summary>
        private static void OnThreadInvokingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                // Backend_DataGenerated checks m_bThreadInvoking before deciding whether to marshal
                // DataGenerated to the UI thread.
                obj.m_backend.m_bThreadInvoking = (bool)e.NewValue;
            }
        }
        /// <summary>
        /// The as-cast passes a null name through as null. The registered default string.Empty
        /// raises no callback, so it never reaches the backend from here.
        /// </summary>
        private static void OnGeneratorNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                obj.m_backend.m_strGeneratorName = e.NewValue as string;
            }
        }
        /// <summary>
        /// The property is an int but the backend field is uint. In the default unchecked context,
        /// 250 stays 250 while -1 becomes 4294967295.
        /// </summary>
        private static void OnOutputIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                obj.m_backend.m_uiOutputInterval = (uint)(int)e.NewValue;
            }
        }
        /// <summary>
        /// Same int-to-uint conversion for the sampling frequency, for example 1000 stays 1000.
        /// </summary>
        private static void OnSamplingFrequencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                obj.m_backend.m_uiSamplingFrequency = (uint)(int)e.NewValue;
            }
        }
        /// <summary>
        /// Only a value of true starts the backend. False, and null on this bool? property, both
        /// call RequestStop.
        /// </summary>
        private static void OnIsGeneratorEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                if (((bool?)(e.NewValue) == true))
                {
                    obj.m_backend.StartMe();
                }
                else
                {
                    obj.m_backend.RequestStop();
                }
            }
        }
        /// <summary>
        /// Returns the value unchanged, so coercion never alters what OnIsGeneratorEnabledChanged
        /// receives.
        /// </summary>
        private static object CoerceIsGeneratorEnabled(DependencyObject d, object value)
        {
            return value;
        }
        /// <summary>
        /// Copies the selected ThreadType into the backend field; nothing else is started or
        /// stopped here.
        /// </summary>
        private static void OnThreadTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                obj.m_backend.m_threadType= (ThreadType)e.NewValue;
            }
        }
        /// <summary>
        /// Copies Factor into m_dFactor without a range check, so zero or negative factors reach
        /// the backend as given.
        /// </summary>
        private static void OnFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SignalGenerator;
            if (obj != null)
            {
                obj.m_backend.m_dFactor = (double)e.NewValue;
            }
        }
        #endregion

        #region IGeneratorSource Members

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/ThreadTypeProperty/*' />
        [Category("SignalGenerator")]
        [Description("Generates data either by using a thread or a main UI thread synchronized timer.")]
        public ThreadType ThreadType
        {
            // The cast succeeds because the property is registered with type ThreadType and the
            // default ThreadType.Thread.
            get { return (ThreadType)GetValue(ThreadTypeProperty); }
            set { SetValue(ThreadTypeProperty, value); }
        }

        /// A collection of sine wave generators for this generator.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformSinesProperty/*' />
        [Category("SignalGenerator")]
        [Description("Sine waveform component collection.")]
        public ObservableCollection<SineComponent> WaveformSines
        {
            get 
            {
                // The as-cast returns null for a null stored value. Component_PropertyChanged and
                // the Reset handler enumerate this result directly.
                return GetValue(WaveformSinesProperty) as ObservableCollection<SineComponent>;
            }
            // Setting a new collection runs OnWaveformSinesChanged, which rebuilds the backend
            // sine list from it.
            set { SetValue(WaveformSinesProperty, value); }
        }

        /// A collection of square wave generators for this generator.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformSquaresProperty/*' />
        [Category("SignalGenerator")]
        [Description("Square waveform component collection.")]
        public ObservableCollection<SquareComponent> WaveformSquares
        {
            get
            {
                // Same as-cast read; the square handlers enumerate this result on Reset and on
                // property changes.
                return GetValue(WaveformSquaresProperty) as ObservableCollection<SquareComponent>;
            }
            set { SetValue(WaveformSquaresProperty, value); }
        }

        /// A collection of triangle wave generators for this generator.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformTrianglesProperty/*' />
        [Category("SignalGenerator")]
        [Description("Triangle waveform component collection.")]
        public ObservableCollection<TriangleComponent> WaveformTriangles
        {
            get
            {
                // Same as-cast read for the triangle collection.
                return GetValue(WaveformTrianglesProperty) as ObservableCollection<TriangleComponent>;
            }
            set { SetValue(WaveformTrianglesProperty, value); }
        }

        /// A collection of random noise wave generators for this generator.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformRandomNoisesProperty/*' />
        [Category("SignalGenerator")]
        [Description("Random noise waveform component collection.")]
        public ObservableCollection<RandomNoiseComponent> WaveformRandomNoises
        {
            get
            {
                // Same as-cast read for the random noise collection.
                return GetValue(WaveformRandomNoisesProperty) as ObservableCollection<RandomNoiseComponent>;
            }
            set { SetValue(WaveformRandomNoisesProperty, value); }
        }

        /// A collection of sine amplitude sweep components.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformAmplitudeSweepSinesProperty/*' />
        [Category("SignalGenerator")]
        [Description("Sine sweep amplitude component collection.")]
        public ObservableCollection<AmplitudeSineSweepComponent> WaveformAmplitudeSweepSines
        {
            get
            {
                // Same as-cast read for the amplitude sweep collection.
                return GetValue(WaveformAmplitudeSweepSinesProperty) as ObservableCollection<AmplitudeSineSweepComponent>;
            }
            set { SetValue(WaveformAmplitudeSweepSinesProperty, value); }
        }

        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/WaveformFrequencySweepSinesProperty/*' />
        [Category("SignalGenerator")]
        [Description("Sine sweep amplitude component collection.")]
        public ObservableCollection<FrequencySineSweepComponent> WaveformFrequencySweepSines
        {
            get
            {
                // Same as-cast read for the frequency sweep collection.
                return GetValue(WaveformFrequencySweepSinesProperty) as ObservableCollection<FrequencySineSweepComponent>;
            }
            set { SetValue(WaveformFrequencySweepSinesProperty, value); }
        }

        /// Factor to determine if it is needed to increase or decrease the amplitude of the generated data.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/FactorProperty/*' />
        [Category("SignalGenerator")]
        [Description("General factor for output signal.")]
        public double Factor
        {
            // The registered default SignalGeneratorM.DefaultFactor is returned until Factor is
            // set.
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        /// Enables or disables data generator.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/IsGeneratorEnabledProperty/*' />
        [Category("SignalGenerator")]
        [Description("State of this generator (enabled or not).")]
        public bool IsGeneratorEnabled
        {
            // The property is registered as bool? but read as bool, so the stored value must be
            // true or false whenever it is read here.
            get { return (bool)GetValue(IsGeneratorEnabledProperty); }
            // This setter always stores a bool, so a null can enter only through SetValue called
            // directly.
            set { SetValue(IsGeneratorEnabledProperty, value); }
        }

        /// Output sampling frequency.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/SamplingFrequencyProperty/*' />
        [Category("SignalGenerator")]
        [Description("Sampling frequency.")]
        public int SamplingFrequency
        {
            // Returns SignalGeneratorM.DefaultSamplingFrequency until set. The callback converts
            // the value to uint for the backend.
            get { return (int)GetValue(SamplingFrequencyProperty); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        /// Output interval in milliseconds.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/OutputIntervalProperty/*' />
        [Category("SignalGenerator")]
        [Description("Output interval in milliseconds.")]
        public int OutputInterval
        {
            // Returns SignalGeneratorM.DefaultOutputInterval until set. The callback converts the
            // value to uint for the backend.
            get { return (int)GetValue(OutputIntervalProperty); }
            set { SetValue(OutputIntervalProperty, value); }
        }
           /// The master generator whose slave this generator is.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/MasterGeneratorProperty/*' />
        [Category("SignalGenerator")]
        [Description("The master generator whose slave this generator is.")]
        public SignalGenerator MasterGenerator
        {
            // Null means this generator has no master.
            get { return GetValue(MasterGeneratorProperty) as SignalGenerator; }
            // Assigning a master runs OnMasterGeneratorChanged, which adds this element's backend
            // to the master's backend with AddSlave.
            set { SetValue(MasterGeneratorProperty, value); }
        }

        

      /// Name of this generator.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/GeneratorNameProperty/*' />
        [Category("SignalGenerator")]
        [Description("Name of this generator.")]
        public string GeneratorName
        {
            // The as-cast returns the stored string, which starts as string.Empty.
            get { return GetValue(GeneratorNameProperty) as string; }
            set { SetValue(GeneratorNameProperty, value); }
        }

        /// Enable/Disable Multi-core scalable algorithms to be used if possible.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/MultiCoreProcessingProperty/*' />
        [Category("SignalGenerator")]
        [Description("Multi-core processing.")]
        public bool MultiCoreProcessing
        {
            // Registered default true, although the backend flag changes only when this is set.
            get { return (bool)GetValue(MultiCoreProcessingProperty); }
            set { SetValue(MultiCoreProcessingProperty, value); }
        }

        /// Determines SignalGenerator thread invoking is automatic or not. Note! This property is valid only if ThreadType is Thread.
        ///<include file='SignalGenerator.xml' path='//Class[@name=\"SignalGenerator\"]/ThreadInvokingProperty/*' />
        [Category("SignalGenerator")]
        [Description("Set this property to true if you want SignalGenerator instance to automatically synchronize GUI changes when new samples aregenerated (ThreadType is Thread). By setting it to false you need to do synchronization yourself. Note! If ThreadType is Timer value of this property has no effect.")]
        public bool ThreadInvoking
        {
            get { return (bool)GetValue(ThreadInvokingProperty); }
            // The value reaches the backend's m_bThreadInvoking through OnThreadInvokingChanged
            // and is read by Backend_DataGenerated for each block.
            set { SetValue(ThreadInvokingProperty, value); }
        }

        #endregion
    }
}
