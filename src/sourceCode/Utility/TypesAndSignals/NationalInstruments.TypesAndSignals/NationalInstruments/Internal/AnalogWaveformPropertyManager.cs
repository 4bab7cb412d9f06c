/*
 * Keeps a waveform's metadata: scale modes, timing, and an extended properties dictionary that
 * also stores the channel name and unit description. Timing is held in two forms, _timing and
 * _precisionTiming. Setting or appending one form empties the other, and reading the empty one
 * converts from the other and caches the result. _isPrecisionTimingInitialized becomes true once
 * the precision form is set, appended or derived, and false after the plain form is set or
 * appended. Serialization writes every field under the key constants, and the serialization
 * constructor reads them back by the same keys.
 */
namespace NationalInstruments.Internal
{
    using NationalInstruments.DataInfrastructure;
    using NationalInstruments.Restricted;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    
    [Serializable]
    internal sealed class AnalogWaveformPropertyManager : ISerializable, ICloneable
    {
        /// <summary>
        /// These keys link GetObjectData to the serialization constructor; changing one stops
        /// earlier serialized data from being read back.
        /// </summary>
        private const string ExtendedPropertiesKey = "ExtendedProperties";        
        private const string TimingKey = "Timing";
        private const string PrecisionTimingKey = "PrecisionTiming";
        private const string IsPrecisionTimingInitializedKey = "IsPrecisionTimingInitialized";
        private const string ComplexScaleModeKey = "ComplexScaleMode";
        private const string ScaleModeKey = "ScaleMode";
        /// <summary>
        /// Defaults written into the dictionary by the parameterless constructor and passed as
        /// defaults to SetExtendedStringProperty.
        /// </summary>
        private const string DefaultExtendedPropertiesChannelName = "";
        private const string DefaultExtendedPropertiesUnitDescription = "";
        
        private static readonly WaveformScaleMode 
            DefaultWaveformScaleMode = WaveformScaleMode.None;
        private static readonly ComplexWaveformScaleMode
            DefaultComplexWaveformScaleMode = ComplexWaveformScaleMode.None;

        private ExtendedPropertyDictionary _extendedProperties;
      
        private WaveformTiming _timing;
        private PrecisionWaveformTiming _precisionTiming;
        private bool _isPrecisionTimingInitialized;

        private ComplexWaveformScaleMode _complexScaleMode;
        private WaveformScaleMode _scaleMode;

        public AnalogWaveformPropertyManager()
        {
            _extendedProperties = new ExtendedPropertyDictionary();                                                                               
            _timing = WaveformTiming.Empty;
            _precisionTiming = PrecisionWaveformTiming.Empty;
            _complexScaleMode = DefaultComplexWaveformScaleMode;
            _scaleMode = DefaultWaveformScaleMode;
            // Seeds both keys, so a new manager already carries an empty channel name and unit
            // description.
            ExtendedProperties["NI_ChannelName"] = DefaultExtendedPropertiesChannelName;
            ExtendedProperties["NI_UnitDescription"] = DefaultExtendedPropertiesUnitDescription;
        }

        AnalogWaveformPropertyManager(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");

            // Reads each field by its key; SerializationInfo throws if a key is missing.
            _timing = (WaveformTiming)info.GetValue(TimingKey, typeof(WaveformTiming));
            _precisionTiming = (PrecisionWaveformTiming)info.GetValue(PrecisionTimingKey, typeof(PrecisionWaveformTiming));
            _isPrecisionTimingInitialized = info.GetBoolean(IsPrecisionTimingInitializedKey);
            _complexScaleMode = (ComplexWaveformScaleMode)info.GetValue(ComplexScaleModeKey, typeof(ComplexWaveformScaleMode));
            _extendedProperties = (ExtendedPropertyDictionary)info.GetValue(ExtendedPropertiesKey, typeof(ExtendedPropertyDictionary));
            // GetObjectData writes null for WaveformScaleMode.None, so a null read here restores
            // None.
            _scaleMode = (WaveformScaleMode)info.GetValue(ScaleModeKey, typeof(WaveformScaleMode))
                ?? WaveformScaleMode.None;
        }

        [System.Security.SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");

            info.AddValue(TimingKey, _timing);
            info.AddValue(PrecisionTimingKey, _precisionTiming);
            info.AddValue(IsPrecisionTimingInitializedKey, _isPrecisionTimingInitialized);
            info.AddValue(ComplexScaleModeKey, _complexScaleMode);
            info.AddValue(ExtendedPropertiesKey, _extendedProperties);
            // The None instance is matched by reference and written as null; the constructor maps
            // null back to None.
            info.AddValue(ScaleModeKey, object.ReferenceEquals(_scaleMode, WaveformScaleMode.None)
                ? null 
                : _scaleMode);
        }

        /// <summary>
        /// Gets or sets a value indicating how to scale analog values.
        /// </summary>
        public WaveformScaleMode ScaleMode
        {
            get { return _scaleMode; }
            set { _scaleMode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating how to scale complex analog values.
        /// </summary>
        public ComplexWaveformScaleMode ComplexScaleMode
        {
            get { return _complexScaleMode; }
            set { _complexScaleMode = value; }
        }

        /// <summary>
        /// Gets or sets the channel name.
        /// </summary>
        public string ChannelName
        {
            get
            {
                return WaveformUtility.GetExtendedStringProperty(ExtendedProperties, "NI_ChannelName");
            }
            set
            {
                // Delegates to WaveformUtility with the empty default; both accessors work on the
                // same dictionary that ExtendedProperties exposes.
                WaveformUtility.SetExtendedStringProperty(ExtendedProperties, "NI_ChannelName",
                    value, DefaultExtendedPropertiesChannelName);
            }
        }

        /// <summary>
        /// Gets or sets the unit description string.
        /// </summary>
        public string UnitDescription
        {
            get
            {
                return WaveformUtility.GetExtendedStringProperty(ExtendedProperties, "NI_UnitDescription");
            }
            set
            {
                WaveformUtility.SetExtendedStringProperty(ExtendedProperties, "NI_UnitDescription",
                    value, DefaultExtendedPropertiesUnitDescription);
            }
        }
        
        /// <summary>
        /// Gets or sets timing information.
        /// </summary>
        public WaveformTiming Timing
        {
            get
            {
                // Derives the plain timing from the precision form only when it has none of its
                // own. The result is cached in _timing and _precisionTiming stays set, so later
                // reads of either form skip conversion.
                if (_timing.IsEmpty() && !_precisionTiming.IsEmpty())
                    _timing = _precisionTiming.ToWaveformTiming();
                return _timing;
            }
            set
            {
                _timing = value;
                // Clears the precision form, so PrecisionTiming will next be derived from this
                // value rather than return a stale one.
                _precisionTiming = PrecisionWaveformTiming.Empty;
                _isPrecisionTimingInitialized = false;
            }
        }
        
        public void AppendTiming(WaveformTiming timing)
        {
            // Appends to the _timing field as stored, then drops the precision form as the setter
            // does.
            _timing = _timing.AppendTiming(timing);
            _precisionTiming = PrecisionWaveformTiming.Empty;
            _isPrecisionTimingInitialized = false;
        }
        
        /// <summary>
        /// Gets or sets precision timing information.
        /// </summary>
        public PrecisionWaveformTiming PrecisionTiming
        {
            get
            {
                // Mirrors the Timing getter: converts from _timing only when no precision timing
                // is held, and sets the flag because a precision value now exists.
                if (_precisionTiming.IsEmpty() && !_timing.IsEmpty())
                {
                    _precisionTiming = PrecisionWaveformTiming.FromWaveformTiming(_timing);
                    _isPrecisionTimingInitialized = true;
                }
                return _precisionTiming;
            }
            set
            {
                _precisionTiming = value;
                // Emptying _timing makes the next Timing read convert from this value.
                _timing = WaveformTiming.Empty;
                _isPrecisionTimingInitialized = true;
            }
        }
        
        public bool IsPrecisionTimingInitialized
        {
            // True after the precision form was set, appended or derived by the PrecisionTiming
            // getter; a Timing read that derives _timing leaves it unchanged.
            get { return _isPrecisionTimingInitialized; }
        }

        public void AppendPrecisionTiming(PrecisionWaveformTiming timing)
        {
            // Appends to the stored precision form, then empties _timing so Timing is re-derived
            // from the combined value.
            _precisionTiming = _precisionTiming.AppendTiming(timing);
            _timing = WaveformTiming.Empty;
            _isPrecisionTimingInitialized = true;
        }
        
        /// <summary>
        /// Gets the extended properties dictionary for this waveform.
        /// </summary>
        public ExtendedPropertyDictionary ExtendedProperties
        {
            get
            {
                return _extendedProperties;
            }
        }
        
        /// <summary>
        /// Creates a clone of the current <see cref="AnalogWaveformPropertyManager"/>.
        /// </summary>
        /// <returns>A clone of the current instance.</returns>
        public AnalogWaveformPropertyManager Clone()
        {
            // The parameterless constructor seeds a dictionary with default entries. That
            // dictionary is then replaced by a clone of this instance's dictionary, so the two
            // managers don't hold the same reference.
            AnalogWaveformPropertyManager clone = new AnalogWaveformPropertyManager();
            clone._timing = _timing;
            clone._precisionTiming = _precisionTiming;
            clone._isPrecisionTimingInitialized = _isPrecisionTimingInitialized;
            clone._complexScaleMode = _complexScaleMode;
            clone._extendedProperties = _extendedProperties.Clone();
            clone._scaleMode = _scaleMode;
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
