using System.Linq;



namespace PELRETO.Flatbuffers
{
    public enum TelegramData : byte
    {
        NONE = 0,
        force = 1,
        type = 2,
        ph = 3,
        temp = 4,
        log = 5,
        raa = 6,
        forceranges = 7,
        recipeline = 8,
        protocol = 9,
        tempsetup = 10,
        heat = 11,
        valve_timer = 12,
        temp_offset = 13,
        recipe_on = 14,
        force_values_channels = 15,
        device_info = 16,
        channel_values = 17,
        marker = 18,
    }

    public enum ForceUnit : sbyte
    {
        /// <summary>
        /// Unknown is 0, and the rest count up from it: Mn 1, Gram 2, DegreesCelcius 3, ForceMm 4.
        /// </summary>
        Unknown = 0,
        Mn,
        Gram,
        DegreesCelcius,
        ForceMm,

        /// <summary>
        /// Units of other devices.
        /// </summary>
        NEWTON = 5,
        KiloGram = 6,
        MicroVolt = 7
    }

    /// <summary>
    /// The underlying type must stay uint, because values from 2147483648 up do not fit in int.
    /// Most members are single bits, but several are not. A bitwise test against one member can
    /// therefore match another, so compare these values for equality.
    /// </summary>
    public enum DeviceTypes : uint
    {
        DEVICE_UNKNOWN                      = 0,
        DEVICE_PRESSURE_MYOGRAPH_11x        =	1,
        DEVICE_FLOWMETER_ASL_1600           =	2,
        DEVICE_CAMERA_DMK41AU02             =	4,
        DEVICE_PRESSURE_MULTI_MYOGRAPH_11x  =	8,
        DEVICE_MICROSCOPE                   =	16,
        DEVICE_HEATCONTROLLER               =	32,
        DEVICE_CAMERA_PICOLO                =	64,   
        DEVICE_PULLER_560                   =	128,
        DEVICE_STIMULATOR_CS400             =	256,
        DEVICE_WIRE_320A                    =	512,
        DEVICE_WIRE_420A                    =	1024,
        DEVICE_WIRE_520A                    =	2048,
        DEVICE_WIRE_360CW                   =	4096,
        DEVICE_WIRE_620M                    =	8192,
        /// <summary>
        /// 8193 is 8192 plus 1, so it carries the bits of both DEVICE_WIRE_620M and
        /// DEVICE_PRESSURE_MYOGRAPH_11x.
        /// </summary>
        DEVICE_WIRE_630MA                   =	8193,
        DEVICE_ORGAN_BATH_750               =	16384,
        DEVICE_WIRE_720_MO                  =	32768,
        DEVICE_WIRE_820_MS                  =	65536,
        DEVICE_PRESSURE_110P                =	131072,
        DEVICE_PRESSURE_110XL               =	262144,
        DEVICE_PRESSURE_115FP               =	524288,
        DEVICE_PRESSURE_120CP               =	1048576,
        /// <summary>
        /// 1048577 and 1048578 are 1048576 plus 1 and plus 2, so they share the
        /// DEVICE_PRESSURE_120CP bit with other low bits.
        /// </summary>
        DEVICE_PRESSURE_112PP               =	1048577,
        DEVICE_PRESSURE_114P                =	1048578,
        DEVICE_WIRE_840_MD                  =   2097152,
        DEVICE_WIRE_310A                    =   4194304,
        DEVICE_WIRE_410A                    =   8388608,
        DEVICE_WIRE_510A                    =   16777216,
        DEVICE_WIRE_120CW                   =   33554432,
        DEVICE_WIRE_610M                    =   67108864,
        DEVICE_ORGAN_BATH_751               =   134217728,
        DEVICE_PRESSURE_111P                =   268435456,
        DEVICE_WIRE_710_MO                  =   536870912,
        DEVICE_WIRE_810_MS                  =   1073741824,    
        /// <summary>
        /// This is bit 31. The members below add low bits to it, for example 2147483664 =
        /// 2147483648 + 16, which overlaps DEVICE_MICROSCOPE.
        /// </summary>
        DEVICE_CULTURE_202_204CM            =   2147483648,
        DEVICE_MYOHEART_900MH               =   2147483649,
        DEVICE_FLOWMETER_SONO               =   2147483650,
        DEVICE_WIRE_860_CMS                 =   2147483652,
        DEVICE_WIRE_820_MO                  =   2147483656,
        DEVICE_WIRE_630840                  =   2147483664,
        /// <summary>
        /// The program's names for two chamber devices that have no counterpart above.
        /// </summary>
        DEVICE_TYPE_MC_CHAMBER              =   2147483680,
        DEVICE_TYPE_MC_CHAMBER_V2           =   2147483712
    }

    /// <summary>
    /// Paired getters and setters sit one apart, with the getter even and the setter odd, for
    /// example 0x800E and 0x800F.
    /// </summary>
    public enum DeviceCommands : ushort
    {              
          None                  =   0x0000,

        //////////////////////////////////////////////////////////////////
        //
        // common commands
        //
        //////////////////////////////////////////////////////////////////
        DeviceInfo              =  4096, // 0x1000
        ValuesUpdate            =  4097, // 0x1001
        Marker                  =  4098, // 0x1002

//////////////////////////////////////////////////////////////////
//
// commands 630 840
//
//////////////////////////////////////////////////////////////////

        USB_ForceTotalGet630_840        = 28672,///< get force total
        USB_TypeGet630_840              = 28674,///< get type message
        USB_pHActualGet630_840          = 28676,///< get ph
        USB_TempActualGet630_840        = 28678,///< temp check 
        USB_LogGet630_840               = 28680,///< log info
        USB_RaaValueGet630_840          = 28682,///< ra/a value
        USB_LockCodeGet630_840          = 28684,///< lock codegetter
        USB_LockCodeSet630_840          = 28685,///< lock code setter
        USB_RangeGet630_840             = 28686,///< range getter
        USB_RangeSet630_840             = 28687,///< range setter
        USB_ForceCaliGet630_840         = 28704,///< force calibration getter
        USB_ForceActualGet630_840       = 28706,///< get actual force
        /// <summary>
        /// This is 0x7030. It is separate from USB_DfuModeSet at 0x8040.
        /// </summary>
        USB_DfuModeSet630_840           = 28720,///< for 630 and 840
        USB_NormResultGet630_840        = 28726,///< for 630 and 840
        USB_NormStepValuesGet630_840    = 28728,///< for 630 and 840


        //////////////////////////////////////////////////////////////////
        //
        // Myostation special commands
        //
        //////////////////////////////////////////////////////////////////

        USB_ForceActualGet840           = 0x8000,///< get actual force for 840
        USB_TypeGet840                  = 0x8002,///< send type control value 840
        USB_ForceDynZeroSet840          = 0x8005,///< for 840 only
        USB_TempActualGet840            = 0x8006,///< get temp value
        USB_LogGet840                   = 0x8008,///< get log info 840
        USB_RaaValueGet840              = 0x800A,///< get ra/a for 840
        USB_RangeGet840                 = 0x800E,///< get range
        USB_RangeSet840                 = 0x800F,///< set range
        USB_ForceCaliGet840             = 0x8012,///< get force calibration for 840
        USB_HeatOnOffGet840             = 0x8014,///< get heat
        USB_HeatOnOffSet840             = 0x8015,///< set heat
        USB_ValveTimerGet840            = 0x8016,///< get valve timer
        USB_ValveTimerSet840            = 0x8017,///< set valve timer
        USB_ValveSet840                 = 0x8019,///< switch valve
        USB_TempSetupGet840             = 0x801A,///< get temperature setup
        USB_TempSetupSet840             = 0x801B,///< set temperature setup
        USB_ZeroForceSet840             = 0x801C,///< zero force
        USB_GainForceSet840             = 0x801E,///< gain force
        USB_TempOffsetGet840            = 0x8020,///< get temperature offset
        USB_TempOffsetSet840            = 0x8021,///< set temperature offset
        USB_RecipeLineValueGet840       = 0x8022,///< working line
        USB_RecipeLineValueSet840       = 0x8023,///< working line
        USB_RecipeValueLoad840          = 0x8024,///< send recipe lines for loading from rom
        USB_RecipeValueSave840          = 0x8026,///< send recipe lines for saving to rom
        USB_RecipeOnOffGet840           = 0x8028,///< get parameter
        USB_RecipeOnOffSet840           = 0x8029,///< set parameter
        USB_LoadedRecipeNoGet840        = 0x802A,///< get parameter
        USB_LoadRecipeNoSet840          = 0x802B,///< load a recipe
        USB_StartMotorManualSet840      = 0x802D,///< get parameter
        USB_CRCRecipeCalInSlaveSet840   = 0x802E,///< calculate CRC in slave
        USB_CRCRecipeGet840             = 0x8030,///< get CRC code of the recipe
        USB_CRCRecipeNoGet840           = 0x8032,///< get CRC code of the recipe which number is specified

        //////////////////////////////////////////////////////////////////
        //
        // Myostation Firmware upgrade with DFU
        //
        //////////////////////////////////////////////////////////////////
        USB_DfuModeSet                  = 0x8040,///< switch dfu mode
    }

    public enum DataEvents : sbyte
    {
        Force                   = 0,
        Temp                    = 1,
        TypeAndId               = 2,
        StartDataCollection     = 3,
        StopDataCollection      = 4,
    }

    public enum DataMode : sbyte
    {
        /// <summary>
        /// The engine's modes number from 1; None, the default 0, is the program's own: no session
        /// is open (it is torn down, or a file is being opened).
        /// </summary>
        None                    = 0,
        DATAMODE_COLLECT        = 1,
        DATAMODE_PAUSE          = 2,
        DATAMODE_SHOW           = 3,
        DATAMODE_IDLE           = 4,
        DATAMODE_STOP           = 5,
        DATAMODE_CUSTOM         = 6,

        /// <summary>
        /// The program's names for these states. Idle: live values, nothing recorded. Record: a
        /// recording runs. Pause: the recording is paused. Stop: a finished or opened session is
        /// viewed. None: no session, on the way between them (stopping, opening a file, closing).
        /// </summary>
        Record                  = DATAMODE_COLLECT,
        Pause                   = DATAMODE_PAUSE,
        Idle                    = DATAMODE_IDLE,
        Stop                    = DATAMODE_STOP,
        /// <summary>
        /// No state of the session is this one; while in it, a trace ignores incoming samples.
        /// </summary>
        SPEED                   = 7,
    }

    /// <summary>
    /// Defines the different data types.
    /// </summary>
    public enum DataType : sbyte
    {
        Unknown                 = 0,
        Connected               = 1,
        Disconnected            = 2,
        Data                    = 3
    }

    public enum DeviceCommands110 : ushort
    {
        /// <summary>
        /// This group uses 0x60xx. A setter again follows its getter by one, as with 0x6008 and
        /// 0x6009.
        /// </summary>
        CMD_GET_FORCE                   = 0x6000,
        CMD_GET_ID                      = 0x6002,
        CMD_PRESSURE_FORCE_ACTUAL_GET   = 0x6004,
        CMD_GET_MULTIPLE_VALUES         = 0x6006,
        CMD_GET_ACTUAL_PRESSURE         = 0x6008,
        CMD_SET_TARGET_PRESSURE         = 0x6009,
        CMD_GET_SET_PRESSURE            = 0x600A,
        CMD_GET_PH                      = 0x6010,
        CMD_GET_LOG_DATA                = 0x6012,
        CMD_GET_TIMER                   = 0x6020,
        CMD_GET_KONSTANT_FLOW           = 0x6025,
        CMD_GET_DIGITAL                 = 0x6028,
        CMD_GET_ACTUAL_TEMPERATURE      = 0x6030,
        CMD_GET_RAW_AD_VALUES           = 0x6032,
        CMD_GET_LOCK_CODE               = 0x6034,
        CMD_SET_LOCK_CODE               = 0x6035,
    }

    public enum DeviceCommands751 : ushort
    {
        /// <summary>
        /// This is also 0x9000, the same value as USB_ForceTempGet752. The enum type, not the
        /// number, tells the two commands apart.
        /// </summary>
        USB_CmdGetForceAndTemp          = 0x9000,
        USB_GetId                       = 0x9006,
    }

    public enum DeviceCommands752 : ushort
    {
        USB_ForceTempGet752             = 0x9000,
        USB_HeatStatSet752              = 0x9003,
        USB_ForceRangeGet752            = 0x9006,
        USB_ForceRangeSet752            = 0x9007,
        USB_FirmwareMasterIdGet752      = 0x9F14,
        USB_FirmwareMasterVerGet752     = 0x9F16,
    }

    /// <summary>
    /// Defines a range of default-sampling speeds supported in older devices.
    /// </summary>
    public enum DeviceSamplingSpeedHz : ushort
    {
        DSS_1 = 1,
        DSS_5 = 5,
        DSS_10 = 10,
        DSS_20 = 20,
        DSS_40 = 40,
        DSS_100 = 100,
        DSS_1000 = 1000
    }

    public enum DefaultDeviceSamplingSpeed : ushort
    {
        /// <summary>
        /// This takes its value from DSS_40, so it is 40. Changing DSS_40 changes this default too.
        /// </summary>
        MyoDAQ  = (ushort)DeviceSamplingSpeedHz.DSS_40,
    }

    /// <summary>
    /// Defines a set of possible log-levels for error logging.
    /// </summary>
    public enum LogLevels : ushort
    {
        // some sub layer / device did some critical things
        ALWAYS      = 0,
        // something that happened that must not occur
        ERR         = 1,
        // something was not excepted like outside range, not supported command
        WARN        = 2,
        // some import state was called, like start connection
        INFO        = 3,
        // don't know what shell we debugg in the stuff, but wana se state of everything
        DEBUGGING   = 4,
        // c# debug level
        DEBUGGING2  = 900,
        // log all the thinks that happen like every signal that gets removed and every slot that gets called
        EVERYTHING  = 1000
    }

    /// <summary>
    /// Defines the different event-types.
    /// </summary>
    public enum Events : sbyte
    {
        Unknown                 = 0,
        Start                   = 1,
        Connected               = 2,
        Disconnected            = 3,
        Data                    = 4,
        WriteError              = 5,
        ReadError               = 6,
        ReceivedTelegramError   = 7,
        Stop                    = 8,
    }

    public enum LicenseProducts : ushort
    {
        /// <summary>
        /// The product values are single bits: 4 and 8.
        /// </summary>
        LP_UNKNOWN              = 0,
        LP_630840               = 4,    ///< for 630 and 840 device
        LP_MYODAQ               = 8     ///< for MyoDAQ
    }

    /// <summary>
    /// This uses the same numbering as DATA_TYPES member for member, 0 through 7. Inserting a
    /// member here shifts every later value.
    /// </summary>
    public enum PayloadTypes : ushort
    {
        PAYLOAD_NONE                = 0,
        PAYLOAD_CBOR                = 1,
        PAYLOAD_JSON,
        PAYLOAD_CBOR_COMPRESSED,
        PAYLOAD_JSON_COMPRESSED,
        PAYLOAD_FLATBUFFERS,
        PAYLOAD_PROTOCOLBUFFERS,
        PAYLOAD_BINARY,
    }


    /// <summary>
    /// Defines different channel types as returned by the device.
    /// </summary>
    public enum ChannelTypes : sbyte
    {
        CV_UNKNOWN              = 0,
        CV_FORCE                = 1,
        CV_TEMP                 = 2,
        CV_TENSION              = 3,
        CV_FORCE_CHANNEL_TEMP   = 4,

        /// <summary>
        /// The program's names for these types. Normal, Cap, EmgChannel and Torque are channels of
        /// other devices, with values of their own.
        /// </summary>
        Unknown                 = CV_UNKNOWN,
        Force                   = CV_FORCE,
        Temperature             = CV_TEMP,
        Tension                 = CV_TENSION,
        Normal                  = 5,
        Cap                     = 6,
        EmgChannel              = 7,
        Torque                  = 8,
    }
}
