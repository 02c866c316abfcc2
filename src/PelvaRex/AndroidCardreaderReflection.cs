#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace PelvaRex {

/// <summary>
/// Holder for reflection information generated from android_cardreader.proto
/// </summary>
public static partial class AndroidCardreaderReflection {

  #region Descriptor
  /// <summary>File descriptor for android_cardreader.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    // The CLR runs the static constructor before the first access to any static member, so this
    // getter returns the descriptor that constructor built. If construction threw, every access
    // instead raises a TypeInitializationException wrapping the original error.
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned only inside the static constructor and read only through Descriptor. The descriptor
  /// is shared by every caller for the lifetime of the application domain.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// The CLR runs this at most once and serializes concurrent first accesses, so no locking is
  /// needed around the descriptor. Decoding must finish before FromGeneratedCode is called, because
  /// the bytes are its input. Any exception here leaves the class unusable until the process
  /// restarts.
  /// </summary>
  static AndroidCardreaderReflection() {
    // The string.Concat pieces form one base64 text whose decoded bytes are a serialized file
    // descriptor. Editing, reordering or dropping any chunk changes those bytes. The result is
    // then either a FormatException from the decoder or a descriptor that no longer matches the
    // type table below.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "ChhhbmRyb2lkX2NhcmRyZWFkZXIucHJvdG8SBkNjdk1zZyLmAwoJUmVxUGlu",
          "UGFkEisKCXJlYWRfZGF0YRhuIAEoCzIWLkNjdk1zZy5SZXFDcmRSZWFkRGF0",
          "YUgAEi8KC2lzX2luc2VydGVkGG8gASgLMhguQ2N2TXNnLlJlcUNyZElzSW5z",
          "ZXJ0ZWRIABIsCghwb3dlcl9vbhhwIAEoCzIYLkNjdk1zZy5SZXFDcmRJY2NQ",
          "b3dlck9uSAASMAoKd2FybV9yZXNldBhxIAEoCzIaLkNjdk1zZy5SZXFDcmRJ",
          "Y2NXYXJtUmVzZXRIABIuCglwb3dlcl9vZmYYciABKAsyGS5DY3ZNc2cuUmVx",
          "Q3JkSWNjUG93ZXJPZmZIABIuCglzZW5kX2FwZHUYcyABKAsyGS5DY3ZNc2cu",
          "UmVxQ3JkSWNjU2VuZEFwZHVIABI0CgtyZWFkX21pZmFyZRh0IAEoCzIdLkNj",
          "dk1zZy5SZXFDcmRNaWZhcmVSZWFkQmxvY2tIABI2Cgx3cml0ZV9taWZhcmUY",
          "dSABKAsyHi5DY3ZNc2cuUmVxQ3JkTWlmYXJlV3JpdGVCbG9ja0gAEjYKD21p",
          "ZmFyZV9rZXlfbG9hZBh2IAEoCzIbLkNjdk1zZy5SZXFDcmRNaWZhcmVMb2Fk",
          "S2V5SABCFQoTcGlucGFkX3JlcXVlc3RfbGlzdCKKBAoJUmVzUGluUGFkEi4K",
          "C3Jlc3VsdF9jb2RlGAEgASgOMhkuQ2N2TXNnLkVQaW5QYWRSZXN1bHRDb2Rl",
          "EiEKBWVycm9yGGQgASgLMhAuQ2N2TXNnLlJlc0Vycm9ySAASKwoJcmVhZF9k",
          "YXRhGG4gASgLMhYuQ2N2TXNnLlJlc0NyZFJlYWREYXRhSAASLwoLaXNfaW5z",
          "ZXJ0ZWQYbyABKAsyGC5DY3ZNc2cuUmVzQ3JkSXNJbnNlcnRlZEgAEiwKCHBv",
          "d2VyX29uGHAgASgLMhguQ2N2TXNnLlJlc0NyZEljY1Bvd2VyT25IABIwCgp3",
          "YXJtX3Jlc2V0GHEgASgLMhouQ2N2TXNnLlJlc0NyZEljY1dhcm1SZXNldEgA",
          "Ei4KCXNlbmRfYXBkdRhzIAEoCzIZLkNjdk1zZy5SZXNDcmRJY2NTZW5kQXBk",
          "dUgAEjQKC3JlYWRfbWlmYXJlGHQgASgLMh0uQ2N2TXNnLlJlc0NyZE1pZmFy",
          "ZVJlYWRCbG9ja0gAEjYKDHdyaXRlX21pZmFyZRh1IAEoCzIeLkNjdk1zZy5S",
          "ZXNDcmRNaWZhcmVXcml0ZUJsb2NrSAASNgoPbWlmYXJlX2tleV9sb2FkGHYg",
          "ASgLMhsuQ2N2TXNnLlJlc0NyZE1pZmFyZUxvYWRLZXlIAEIWChRwaW5wYWRf",
          "cmVzcG9uc2VfbGlzdCKKAQoHQ3JkRGF0YRILCgNhdHIYASABKAkSEwoLdHJh",
          "Y2sxX2RhdGEYAiABKAkSEwoLdHJhY2syX2RhdGEYAyABKAkSEwoLdHJhY2sz",
          "X2RhdGEYBCABKAkSHwoRbHVobl9jaGVja19yZXN1bHQYCCABKAg6BHRydWUS",
          "EgoKbWlmYXJlX3VpZBgJIAEoCSISChBSZXFDcmRJc0luc2VydGVkIjgKEFJl",
          "c0NyZElzSW5zZXJ0ZWQSJAoIY3JkX3R5cGUYASADKA4yEi5DY3ZNc2cuRUNh",
          "cmRUeXBlcyI4ChBSZXFDcmRJY2NQb3dlck9uEiQKCGNyZF90eXBlGAEgASgO",
          "MhIuQ2N2TXNnLkVDYXJkVHlwZXMiHwoQUmVzQ3JkSWNjUG93ZXJPbhILCgNh",
          "dHIYASABKAkiOgoSUmVxQ3JkSWNjV2FybVJlc2V0EiQKCGNyZF90eXBlGAEg",
          "ASgOMhIuQ2N2TXNnLkVDYXJkVHlwZXMiIQoSUmVzQ3JkSWNjV2FybVJlc2V0",
          "EgsKA2F0chgBIAEoCSI5ChFSZXFDcmRJY2NQb3dlck9mZhIkCghjcmRfdHlw",
          "ZRgBIAEoDjISLkNjdk1zZy5FQ2FyZFR5cGVzIk8KEVJlcUNyZEljY1NlbmRB",
          "cGR1EiQKCGNyZF90eXBlGAEgASgOMhIuQ2N2TXNnLkVDYXJkVHlwZXMSFAoM",
          "aWNjX2FwZHVfcmVxGAIgASgJIikKEVJlc0NyZEljY1NlbmRBcGR1EhQKDGlj",
          "Y19hcGR1X3JlcxgBIAEoCSI9Cg5SZXFDcmRSZWFkRGF0YRIWCgljcmRfdHlw",
          "ZXMYASABKAU6AzI1NRITCgd0aW1lb3V0GAIgASgFOgIzMCJZCg5SZXNDcmRS",
          "ZWFkRGF0YRIkCghjcmRfdHlwZRgBIAEoDjISLkNjdk1zZy5FQ2FyZFR5cGVz",
          "EiEKCGNyZF9kYXRhGAIgASgLMg8uQ2N2TXNnLkNyZERhdGEiiQEKFVJlcUNy",
          "ZE1pZmFyZVJlYWRCbG9jaxIbChBtaWZhcmVfYmxvY2tfbnVtGAEgASgFOgEw",
          "EiAKFG1pZmFyZV9udW1fb2ZfYmxvY2tzGAIgASgFOgItMRIXCg9taWZhcmVf",
          "a2V5X3R5cGUYAyABKAUSGAoQbWlmYXJlX2tleV9pbmRleBgEIAEoBSIyChVS",
          "ZXNDcmRNaWZhcmVSZWFkQmxvY2sSGQoRbWlmYXJlX2RhdGFfYmxvY2sYASAD",
          "KAkigAEKFlJlcUNyZE1pZmFyZVdyaXRlQmxvY2sSGAoQbWlmYXJlX2Jsb2Nr",
          "X251bRgBIAMoBRIXCg9taWZhcmVfa2V5X3R5cGUYAiABKAUSGAoQbWlmYXJl",
          "X2tleV9pbmRleBgDIAEoBRIZChFtaWZhcmVfZGF0YV9ibG9jaxgEIAEoCSIY",
          "ChZSZXNDcmRNaWZhcmVXcml0ZUJsb2NrImcKE1JlcUNyZE1pZmFyZUxvYWRL",
          "ZXkSGAoQbWlmYXJlX2tleV9pbmRleBgBIAEoBRIXCg9taWZhcmVfa2V5X2Rh",
          "dGEYAiABKAkSHQoVbWlmYXJlX2tleV9jcnlwdF9tb2RlGAMgASgFIhUKE1Jl",
          "c0NyZE1pZmFyZUxvYWRLZXkiVQoIUmVzRXJyb3ISIgoKZXJyb3JfY29kZRgB",
          "IAEoDjIOLkNjdk1zZy5FRXJyb3ISEgoKZXJyb3JfdGV4dBgCIAEoCRIRCgll",
          "cnJvcl9sb2cYAyABKAkqsQEKCkVDYXJkVHlwZXMSDwoLVFlQX01TUl9DUkQQ",
          "ARIPCgtUWVBfSUNDX0NSRBACEg8KC1RZUF9DVExfQ1JEEBASEgoOVFlQX01J",
          "RkFSRV9DUkQQIBIQCgtUWVBfQUxMX0NSRBD/ARIRCg1UWVBfU0FNX1NMT1Qx",
          "EEASEQoNVFlQX1NBTV9TTE9UMhBBEhEKDVRZUF9TQU1fU0xPVDMQQhIRCg1U",
          "WVBfU0FNX1NMT1Q0EEMqMQoORU1pZmFyZUtleVR5cGUSBQoBQRBgEgUKAUIQ",
          "YRIRCgxVTFRSQUxJR0hUX0MQgAEqdgoGRUVycm9yEg4KCkVSUl9TWVNURU0Q",
          "ABIRCg1FUlJfUFJPVE9fQlVGEAESEgoORVJSX1VOS09XTl9DTUQQAhIOCgpF",
          "UlJfUElOUEFEEAMSFAoQRVJSX1VTRVJfVElNRU9VVBAFEg8KC0VSUl9CTE9D",
          "S0VEEAgqzQUKEUVQaW5QYWRSZXN1bHRDb2RlEg4KCkNPTU1BTkRfT0sQABIL",
          "CgdXQVJOSU5HEAESEQoMU1lTVEVNX0VSUk9SEIECEhEKDEZPUk1BVF9FUlJP",
          "UhCCAhIYChNVTktOT1dOX0FQUExJQ0FUSU9OEIMCEhQKD1VOS05PV05fUEFD",
          "S0FHRRCEAhIUCg9VTktOT1dOX0NPTU1BTkQQhQISEwoOVU5LTk9XTl9ERVZJ",
          "Q0UQhwISEAoLREVWSUNFX0JVU1kQiAISDgoJQ09NX0VSUk9SEIoCEhYKEUNP",
          "TV9USU1FT1VUX0VSUk9SEIsCEhAKC0NSWVBUX0VSUk9SEIwCEhYKEUFQUExJ",
          "Q0FUSU9OX0VSUk9SEIEEEhEKDEtFWVNfTUlTU0lORxCCBBISCg1OT1RfUEVS",
          "TUlUVEVEEIMEEhIKDVBBUkFNX01JU1NJTkcQhAQSEgoNUEFSQU1fSU5WQUxJ",
          "RBCFBBIYChNQQVJBTV9OT1RfU1VQUE9SVEVEEIYEEhIKDUFCT1JUX1RJTUVP",
          "VVQQiQQSDwoKSUNDX05PX0FUUhCLBBITCg5JQ0NfQ09NTV9FUlJPUhCMBBIZ",
          "ChRJQ0NfUFJPQ0VTU0lOR19FUlJPUhCNBBIVChBJQ0NfQ0FSRF9SRU1PVkVE",
          "EI4EEhkKFE1BR19DQVJEX0RJUl9JTlZBTElEEJcEEhkKFElDQ19DQVJEX05P",
          "VF9QT1dFUkVEEJgEEiEKHE1VVFVBTF9BVVRIRU5USUNBVElPTl9ORUVERUQQ",
          "mQQSGgoVRU1WX0lOVkFMSURfVEFHX1ZBTFVFEIMGEhQKD0VNVl9JQ0NfQkxP",
          "Q0tFRBCEBhIaChVFTVZfQUlEX1NFTEVDVElPTl9FUlIQhwYSDgoJRU1WX0VS",
          "Uk9SEJEGEhUKEEVNVl9JTlZBTElEX0NBUkQQkgYSEwoORU1WX0NUTFNfRVJS",
          "T1IQlQZCIgogZXUuY2N2LmRlLmFuZHJvaWQuZXh0ZXJuYWwucHJvdG8="));
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::PelvaRex.ECardTypes), typeof(global::PelvaRex.EMifareKeyType), typeof(global::PelvaRex.EError), typeof(global::PelvaRex.EPinPadResultCode), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqPinPad), global::PelvaRex.ReqPinPad.Parser, new[]{ "ReadData", "IsInserted", "PowerOn", "WarmReset", "PowerOff", "SendApdu", "ReadMifare", "WriteMifare", "MifareKeyLoad" }, new[]{ "PinpadRequestList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResPinPad), global::PelvaRex.ResPinPad.Parser, new[]{ "ResultCode", "Error", "ReadData", "IsInserted", "PowerOn", "WarmReset", "SendApdu", "ReadMifare", "WriteMifare", "MifareKeyLoad" }, new[]{ "PinpadResponseList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.CrdData), global::PelvaRex.CrdData.Parser, new[]{ "Atr", "Track1Data", "Track2Data", "Track3Data", "LuhnCheckResult", "MifareUid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdIsInserted), global::PelvaRex.ReqCrdIsInserted.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdIsInserted), global::PelvaRex.ResCrdIsInserted.Parser, new[]{ "CrdType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdIccPowerOn), global::PelvaRex.ReqCrdIccPowerOn.Parser, new[]{ "CrdType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdIccPowerOn), global::PelvaRex.ResCrdIccPowerOn.Parser, new[]{ "Atr" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdIccWarmReset), global::PelvaRex.ReqCrdIccWarmReset.Parser, new[]{ "CrdType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdIccWarmReset), global::PelvaRex.ResCrdIccWarmReset.Parser, new[]{ "Atr" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdIccPowerOff), global::PelvaRex.ReqCrdIccPowerOff.Parser, new[]{ "CrdType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdIccSendApdu), global::PelvaRex.ReqCrdIccSendApdu.Parser, new[]{ "CrdType", "IccApduReq" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdIccSendApdu), global::PelvaRex.ResCrdIccSendApdu.Parser, new[]{ "IccApduRes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdReadData), global::PelvaRex.ReqCrdReadData.Parser, new[]{ "CrdTypes", "Timeout" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdReadData), global::PelvaRex.ResCrdReadData.Parser, new[]{ "CrdType", "CrdData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdMifareReadBlock), global::PelvaRex.ReqCrdMifareReadBlock.Parser, new[]{ "MifareBlockNum", "MifareNumOfBlocks", "MifareKeyType", "MifareKeyIndex" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdMifareReadBlock), global::PelvaRex.ResCrdMifareReadBlock.Parser, new[]{ "MifareDataBlock" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdMifareWriteBlock), global::PelvaRex.ReqCrdMifareWriteBlock.Parser, new[]{ "MifareBlockNum", "MifareKeyType", "MifareKeyIndex", "MifareDataBlock" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdMifareWriteBlock), global::PelvaRex.ResCrdMifareWriteBlock.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ReqCrdMifareLoadKey), global::PelvaRex.ReqCrdMifareLoadKey.Parser, new[]{ "MifareKeyIndex", "MifareKeyData", "MifareKeyCryptMode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResCrdMifareLoadKey), global::PelvaRex.ResCrdMifareLoadKey.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PelvaRex.ResError), global::PelvaRex.ResError.Parser, new[]{ "ErrorCode", "ErrorText", "ErrorLog" }, null, null, null, null)
          }));
  }
  #endregion

}

}
#endregion Designer generated code
