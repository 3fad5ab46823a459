/*
 * Numeric codes for filter kinds. Many alias names share one underlying value, so Peaking, NOTCH,
 * PEQ and BELL compare equal and cannot be told apart once stored.
 */
namespace MelviLix.Audio.Components
{
    public enum FilterType
    {
        Peaking = 4,

        HighShelving = 3,
        LowShelving = 2,
        
        HpButterworth = 16,
        LpButterworth = 48,
        
        LowPass = 17,
        HighPass = 18,

        BandPass = 6,
        ALLPASS = 25,

        /// <summary>
        /// Each alias takes its target member's number. Enum.ToString on a shared value may return
        /// any name with that value, so compare values, not names.
        /// </summary>
        HiPass = HighPass,
        HiPassButterworth = HpButterworth,
        LpPassButterworth = LpButterworth,
        LoCut = HpButterworth,
        HiCut = LpButterworth,
        PhaseAllPass = ALLPASS,

        BAND = HighShelving,
        LSBOOST = LowShelving,
        NOTCH = Peaking,
        Notch = NOTCH,
        /// <summary>
        /// HPBUTT and LPBUTT map to HighPass and LowPass (18 and 17). HPBUTTFORT and LPBUTTFORT map
        /// to the Butterworth members (16 and 48).
        /// </summary>
        HPBUTT = HighPass,
        LPBUTT = LowPass,
        HPBUTTFORT = HpButterworth,
        LPBUTTFORT = LpButterworth,

        PEQ = Peaking,
        LOWSHELF = LowShelving,
        HIGHSHELF = HighShelving,
        FIRSTORDERHIGHPASS = 101,
        FIRSTORDERLOWPASS = 102,
        ECP = 103,

        Flat = 100,
        FLAT = Flat,
        BELL = Peaking,
        LOW_SHELF = LowShelving,
        HIGH_SHELF = HighShelving,
        PASS = 104,
        CUT = 105,

        SHELVING = 106,
        BASS_TREBLE = 107,
        PARAMETRIC_MIDDLE = 108,
        LINEAR_PHASE_1 = 109,
        LINEAR_PHASE_2 = 110,
        ALL_PASS_FIRST_ORDER = 111,
        DIRECT_BYPASS = 112,

        FIR_DATATABLE_HUGE = 113
    }


}
