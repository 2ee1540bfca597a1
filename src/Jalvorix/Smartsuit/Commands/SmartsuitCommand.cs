/*
 * Two command code sets for the suit. SmartsuitCommand2MSG holds V2-named values that each fit in
 * three bytes. SmartsuitCommandMSG holds one-byte codes. Each enum ends with alias names that
 * reuse an earlier value rather than adding new codes. A cast from a received number therefore
 * lands on one value that may carry several names.
 */
namespace Jalvorix.Smartsuit.Commands
{
    /// <summary>
    /// The 34 entries before the aliases all have distinct values, so any one of them converts back
    /// to the same entry by casting its integer.
    /// </summary>
    public enum SmartsuitCommand2MSG
    {
        V2_SYS_RESET = 0x401500,
        V2_READ_FW_INFO = 0x431500,
        V2_ENABLE_FUSED_DATA = 0x451500,
        V2_ENABLE_RAW_DATA = 0x461500,
        V2_USE_SPECIFIC_ADDR = 0x561900,
        V2_USE_BROADCAST_ADDR = 0x571900,
        V2_SET_BODY_DIMENSIONS = 0x581C00,
        V2_GET_BODY_DIMENSIONS = 0x591C00,
        V2_PERFORM_A_POSE = 0x601C00,
        V2_CLEAR_A_POSE = 0x611C00,
        V2_SEND_UNIQUE_ID = 0x630100,
        V2_USE_BODY_MODEL = 0x651C00,
        V2_NO_BODY_MODEL = 0x661C00,
        V2_RESET_KALMAN_FILTER = 0x681500,
        V2_INIT_KALMAN_FILTER = 0x691500,
        V2_READ_ACC_CALIB_INFO = 0x771500,
        V2_READ_MAG_CALIB_INFO = 0x781500,
        V2_READ_GYR_CALIB_INFO = 0x791500,
        V2_READ_EEPROM = 0x841300,
        V2_SET_FRAME_RATE = 0x850100,
        V2_SEND_REDPINE_FW_VERSION = 0x861900,
        V2_REDPINE_FW_UPDATE = 0x871900,
        V2_REDPINE_SPI_DMA = 0x880600,
        V2_REDPINE_SPI_CPU = 0x890600,
        SET_ACC_RANGE_2G = 0x901500,
        SET_ACC_RANGE_8G = 0x911500,
        SET_ACC_RANGE_16G = 0x921500,
        V2_SET_GEO_POSITION = 0x730100,
        V2_GET_GEO_POSITION = 0x750100,
        V2_SET_BODY_LOCATION = 0x641C00,
        V2_GET_BODY_LOCATION = 0x671C00,
        v2_HUB_SYNCHRONISATION = 0x870100,
        V2_HUB_SET_TIMESTAMP = 0x880100,
        V2_GYRO_BIAS_CALIBRATION = 0xC01500,
        /// <summary>
        /// The four entries from here on repeat earlier values. For example, casting 0x691500 and
        /// calling ToString may yield INIT_KALMAN or V2_INIT_KALMAN_FILTER, and a switch cannot
        /// have case labels for both names of one value.
        /// </summary>
        GYRO_BIAS_CALIBRATION = V2_GYRO_BIAS_CALIBRATION,
        INIT_KALMAN = V2_INIT_KALMAN_FILTER,
        SET_TIMESTAMP = V2_HUB_SET_TIMESTAMP,
        SYNC_REQUEST = v2_HUB_SYNCHRONISATION,
    }
    public enum SmartsuitCommandMSG
    {
        BROADCAST_ADDR = 0xAE,
        START_COMMUNICATION = 0x55,
        READ_FRAME = 0x36,
        WRITE_FRAME = 0x37,
        GET_ADDR = 0x38,
        TRIGGER_CONDITION = 0x39,
        SYS_RESET = 0x40,
        SECURE_FLASH = 0x41,
        SYS_UPGRADE = 0x42,
        READ_FW_INFO = 0x43,
        ENABLE_FUSED_DATA = 0x45,
        ENABLE_RAW_DATA = 0x46,
        HUB_SYS_UPGRADE = 0x47,
        SENSORS_SYS_UPGRADE = 0x48,
        READ_NETWORK_CONFIG = 0x49,
        /// <summary>
        /// Values are hexadecimal, so 0x49 is 73 and 0x50 is 80; the codes from 0x4A to 0x4F are
        /// skipped, not consecutive.
        /// </summary>
        WRITE_NETWORK_CONFIG = 0x50,
        SENSORS_SYS_AUTOADDRESS = 0x51,
        SEND_UNITY_DATA = 0x52,
        USE_SPECIFIC_ADDR = 0x56,
        USE_BROADCAST_ADDR = 0x57,
        SET_BODY_DIMENSIONS = 0x58,
        GET_BODY_DIMENSIONS = 0x59,
        PERFORM_APOSE = 0x60,
        CLEAR_APOSE = 0x61,
        SYS_RESET_A_POSE = 0x62,
        READ_HUB_INFO = 0x63,
        SET_POSITION = 0x64,
        USE_BODY_MODEL = 0x65,
        NO_BODY_MODEL = 0x66,
        READ_BODY_LOCATION = 0x67,
        RESET_KALMAN_FILTER = 0x68,
        GEO_INFO_COMMAND = 0x73,
        GET_GEO_INFO = 0x75,
        TOGGLE_CONTROL = 0x76,
        SET_FRAME_RATE = 0x85,
        SET_ACC_RANGE_2G = 0x90,
        SET_ACC_RANGE_8G = 0x91,
        SET_ACC_RANGE_16G = 0x92,
        // Names the requests and the suit use for the codes above.
        BODY_MODEL = GET_BODY_DIMENSIONS,
        CRYOUT = START_COMMUNICATION,
        GEO_INFO = GET_GEO_INFO,
        GEO_INFO_SET = GEO_INFO_COMMAND,
        HIDS = READ_HUB_INFO,
        POSE_CHANGE = READ_BODY_LOCATION,
        POSE_CHANGE_SET = SET_POSITION,
        SetPosition = SET_POSITION,
        SENSOR_IDS = READ_FW_INFO,
        ClearAlign = CLEAR_APOSE,
        IPOverride = TOGGLE_CONTROL,
        RequestBodyData = ENABLE_FUSED_DATA,
        RequestDefferedCalibrate = PERFORM_APOSE,
        RequestKalman = USE_BODY_MODEL,
        RequestSensorData = ENABLE_RAW_DATA,
        /// <summary>
        /// RestartSystemUif and RestartSystemHard both equal SYS_RESET (0x40), so a received value
        /// cannot tell which of the two was meant.
        /// </summary>
        RestartSystemUif = SYS_RESET,
        RestartSystemHard = SYS_RESET,
        SetBroadcast = USE_BROADCAST_ADDR,
        StopKalman = NO_BODY_MODEL,
    }
}
