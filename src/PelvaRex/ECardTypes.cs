/*
 * Card and reader slot types as protobuf enum values, each tagged through OriginalName with its
 * schema name.
 */
using Google.Protobuf;

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace PelvaRex {
  #region Enums
  /// <summary>
  /// There is no member with value 0, so default(ECardTypes) matches no named card type.
  /// </summary>
  public enum ECardTypes {
    [pbr::OriginalName("TYP_MSR_CRD")] TypMsrCrd = 1,
    [pbr::OriginalName("TYP_ICC_CRD")] TypIccCrd = 2,
    [pbr::OriginalName("TYP_CTL_CRD")] TypCtlCrd = 16,
    [pbr::OriginalName("TYP_MIFARE_CRD")] TypMifareCrd = 32,
    /// <summary>
    /// The value 255 has all eight low bits set.
    /// </summary>
    [pbr::OriginalName("TYP_ALL_CRD")] TypAllCrd = 255,
    [pbr::OriginalName("TYP_SAM_SLOT1")] TypSamSlot1 = 64,
    [pbr::OriginalName("TYP_SAM_SLOT2")] TypSamSlot2 = 65,
    [pbr::OriginalName("TYP_SAM_SLOT3")] TypSamSlot3 = 66,
    [pbr::OriginalName("TYP_SAM_SLOT4")] TypSamSlot4 = 67,
  }

  #endregion
}
