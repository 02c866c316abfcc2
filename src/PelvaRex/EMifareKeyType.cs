/*
 * MIFARE key kinds as protobuf enum values with their schema names.
 */
using Google.Protobuf;

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace PelvaRex {
  #region Enums
  /// <summary>
  /// With no zero member, default(EMifareKeyType) matches no named key.
  /// </summary>
  public enum EMifareKeyType {
    [pbr::OriginalName("A")] A = 96,
    [pbr::OriginalName("B")] B = 97,
    [pbr::OriginalName("ULTRALIGHT_C")] UltralightC = 128,
  }

  #endregion
}
