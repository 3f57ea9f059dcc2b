using System;

namespace SpectrumAnalyzerControl
{
    public enum SAProperty
    {
        /// <summary>
        /// None is the first member, so it is the default (0) value for an unset property.
        /// </summary>
        None,
        M1,
        M2,
        M3,
        M4,
        M5,
        M6,
        M7,
        M8,
        M9,
        M10,
        Center,
        Span,
        Start,
        Stop,
        PMFreq,
        RefOffset,
        PMBW,
        RefLineFreq,
        RefLineLevel,
        MaxLevel,
        MinLevel,
        RBW,
        VBW,
        LNA,
        SignalID,
        Attenuation,
        Gain,
        REF,
        FreqStep
    }
    public enum SAStylePreset
    {
        Default, Dark
    }

    public enum SCCCompilerType
    {
        Overlay,
        Constelation
    }

    public enum SCCImportTrace
    {
        Normal, MaxHold, MinHold, Overwrite, Average, MinMaxHold
    }

    /// <summary>
    /// Sweepcontrol sweep mode.
    /// </summary>
    public enum SweepMode
    {
        /// <summary>
        /// The device continuous sweep measurements.
        /// </summary>
        Continuous,

        /// <summary>
        /// The device performs a single sweep.
        /// </summary>
        Single,

        /// <summary>
        /// Stops either continuous or single sweeps.
        /// </summary>
        Stop
    }

    /// <summary>
    /// Resolution bandwidth values in kHz.
    /// </summary>
    public enum RBW
    {
        RBW_10 = 10,
        RBW_30 = 30,
        RBW_100 = 100,
        RBW_300 = 300,
        RBW_1000 = 1000
    }

    /// <summary>
    /// Video bandwidth values.
    /// </summary>
    public enum VBW
    {
        /// <summary>
        /// Each value equals the number in its name, so casting to int gives the step directly. For
        /// example, (int)VBW.VBW_30 is 30.
        /// </summary>
        VBW_1 = 1,
        VBW_3 = 3,
        VBW_10 = 10,
        VBW_30 = 30,
        VBW_100 = 100
    }

    /// <summary>
    /// Value hold modes for the spectrum control.
    /// </summary>
    public enum ValueHoldMode
    {
        /// <summary>
        /// None is -1, so the hold modes keep the values 0, 1 and 2. A zero-initialised field reads
        /// as MaxHold, not None.
        /// </summary>
        None = -1,

        /// <summary>
        /// Maximum hold mode.
        /// </summary>
        MaxHold = 0,

        /// <summary>
        /// Minimum hold mode.
        /// </summary>
        MinHold = 1,

        /// <summary>
        /// Maximum and minimum hold mode.
        /// </summary>
        MinMaxHold = 2
    }

    /// <summary>
    /// Supported device models.
    /// </summary>
    public enum SC_Device
    {
        /// <summary>
        /// Values start at 1 and are set explicitly, so default(SC_Device) is 0, which matches no
        /// named model. Keep existing numbers fixed when adding models, because casts to and from
        /// int depend on them.
        /// </summary>
        SC_0_3_3 = 1,
        SC_2_8_V2 = 2,
        SC_6_12 = 3,
        SC_10_18 = 4,
        SC_17_24 = 5,
        SC_24_40 = 6,
        SC_24_40_V2 = 7,
        SC_56_70 = 8,
        SC_70_87 = 9,
        SC_24_43_V2 = 10,
        SC_6_20_V2 = 11,
        SC_0_8_V2 = 12
    }

    public enum SpectrumFamily
    {
        V1,
        Eband,
        Sub3,
        V2
    }

    public enum SpectrumStyle
    {
        Dark,
        File
    }
}
