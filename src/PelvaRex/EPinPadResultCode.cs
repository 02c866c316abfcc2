using Google.Protobuf;

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace PelvaRex {
  #region Enums
  /// <summary>
  /// Description: The result of an operation executed by the pin pad
  /// </summary>
  public enum EPinPadResultCode {
    /// <summary>
    /// Success
    /// </summary>
    [pbr::OriginalName("COMMAND_OK")] CommandOk = 0,
    /// <summary>
    /// Warning
    /// </summary>
    [pbr::OriginalName("WARNING")] Warning = 1,
    /// <summary>
    /// System error
    /// </summary>
    [pbr::OriginalName("SYSTEM_ERROR")] SystemError = 257,
    /// <summary>
    /// Protocol error (format error)
    /// </summary>
    [pbr::OriginalName("FORMAT_ERROR")] FormatError = 258,
    /// <summary>
    /// Application unknown
    /// </summary>
    [pbr::OriginalName("UNKNOWN_APPLICATION")] UnknownApplication = 259,
    /// <summary>
    /// Package unknown
    /// </summary>
    [pbr::OriginalName("UNKNOWN_PACKAGE")] UnknownPackage = 260,
    /// <summary>
    /// Command unknown
    /// </summary>
    [pbr::OriginalName("UNKNOWN_COMMAND")] UnknownCommand = 261,
    /// <summary>
    /// Device unknown
    /// </summary>
    [pbr::OriginalName("UNKNOWN_DEVICE")] UnknownDevice = 263,
    /// <summary>
    /// Device busy
    /// </summary>
    [pbr::OriginalName("DEVICE_BUSY")] DeviceBusy = 264,
    /// <summary>
    /// General COM error
    /// </summary>
    [pbr::OriginalName("COM_ERROR")] ComError = 266,
    /// <summary>
    /// From here on the values fall into numeric bands: 0x1xx for system and communication errors,
    /// 0x2xx for application, parameter and card-handling errors, and 0x3xx for EMV errors.
    /// </summary>
    [pbr::OriginalName("COM_TIMEOUT_ERROR")] ComTimeoutError = 267,
    [pbr::OriginalName("CRYPT_ERROR")] CryptError = 268,
    [pbr::OriginalName("APPLICATION_ERROR")] ApplicationError = 513,
    [pbr::OriginalName("KEYS_MISSING")] KeysMissing = 514,
    [pbr::OriginalName("NOT_PERMITTED")] NotPermitted = 515,
    [pbr::OriginalName("PARAM_MISSING")] ParamMissing = 516,
    [pbr::OriginalName("PARAM_INVALID")] ParamInvalid = 517,
    [pbr::OriginalName("PARAM_NOT_SUPPORTED")] ParamNotSupported = 518,
    /// <summary>
    /// The gaps in the numbering are intentional. Values must not be renumbered, because they have
    /// to match the pin pad's codes.
    /// </summary>
    [pbr::OriginalName("ABORT_TIMEOUT")] AbortTimeout = 521,
    [pbr::OriginalName("ICC_NO_ATR")] IccNoAtr = 523,
    [pbr::OriginalName("ICC_COMM_ERROR")] IccCommError = 524,
    [pbr::OriginalName("ICC_PROCESSING_ERROR")] IccProcessingError = 525,
    [pbr::OriginalName("ICC_CARD_REMOVED")] IccCardRemoved = 526,
    [pbr::OriginalName("MAG_CARD_DIR_INVALID")] MagCardDirInvalid = 535,
    [pbr::OriginalName("ICC_CARD_NOT_POWERED")] IccCardNotPowered = 536,
    [pbr::OriginalName("MUTUAL_AUTHENTICATION_NEEDED")] MutualAuthenticationNeeded = 537,
    [pbr::OriginalName("EMV_INVALID_TAG_VALUE")] EmvInvalidTagValue = 771,
    [pbr::OriginalName("EMV_ICC_BLOCKED")] EmvIccBlocked = 772,
    [pbr::OriginalName("EMV_AID_SELECTION_ERR")] EmvAidSelectionErr = 775,
    [pbr::OriginalName("EMV_ERROR")] EmvError = 785,
    [pbr::OriginalName("EMV_INVALID_CARD")] EmvInvalidCard = 786,
    [pbr::OriginalName("EMV_CTLS_ERROR")] EmvCtlsError = 789,
  }

  #endregion
}
