/*
 * Error categories as protobuf enum values, with the schema names kept through OriginalName
 * attributes.
 */
using Google.Protobuf;

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace PelvaRex {
  #region Enums
  public enum EError {
    /// <summary>
    /// Because this member is 0, default(EError) and any unset value read as ErrSystem.
    /// </summary>
    [pbr::OriginalName("ERR_SYSTEM")] ErrSystem = 0,
    [pbr::OriginalName("ERR_PROTO_BUF")] ErrProtoBuf = 1,
    [pbr::OriginalName("ERR_UNKOWN_CMD")] ErrUnkownCmd = 2,
    [pbr::OriginalName("ERR_PINPAD")] ErrPinpad = 3,
    [pbr::OriginalName("ERR_USER_TIMEOUT")] ErrUserTimeout = 5,
    [pbr::OriginalName("ERR_BLOCKED")] ErrBlocked = 8,
  }

  #endregion
}
