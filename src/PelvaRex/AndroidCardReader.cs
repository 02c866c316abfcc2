/*
 * Defines three protocol buffer message classes for a card-reader exchange, each parsed, sized and
 * written through its own InternalMergeFrom, CalculateSize and InternalWriteTo, which the library
 * reaches via ReadRawMessage and WriteRawMessage. CrdData holds five optional strings and one
 * optional bool; presence is tracked by null for strings and by a bit in _hasBits0 for the bool.
 * ReqCrdIsInserted declares no fields and only carries whatever unknown fields arrive.
 * ResCrdIsInserted holds a repeated list of ECardTypes values. In all three, tags the class does
 * not recognize are kept in _unknownFields and written back after the known fields, so they
 * survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace PelvaRex {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class CrdData : pb::IMessage<CrdData>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One shared parser per type; its factory creates a fresh CrdData for every parse, so parsed
    /// instances never share state.
    /// </summary>
    private static readonly pb::MessageParser<CrdData> _parser = new pb::MessageParser<CrdData>(() => new CrdData());
    /// <summary>
    /// Stays null until the first unrecognized field is read or merged in; every use checks for
    /// null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence bits for non-reference fields; only bit value 1 is used, and it marks
    /// LuhnCheckResult as set.
    /// </summary>
    private int _hasBits0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CrdData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Resolves the descriptor as entry 2 of AndroidCardreaderReflection's message list;
      // ReqCrdIsInserted and ResCrdIsInserted use entries 3 and 4, so these indexes must follow
      // that list's order.
      get { return global::PelvaRex.AndroidCardreaderReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CrdData() {
      OnConstruction();
    }

    /// <summary>
    /// A partial method: calls to it are removed by the language when no implementation body is
    /// supplied.
    /// </summary>
    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CrdData(CrdData other) : this() {
      // Copying the presence bits keeps LuhnCheckResult's set/unset state. The string fields are
      // shared by reference, which is enough because .NET strings are immutable.
      _hasBits0 = other._hasBits0;
      atr_ = other.atr_;
      track1Data_ = other.track1Data_;
      track2Data_ = other.track2Data_;
      track3Data_ = other.track3Data_;
      luhnCheckResult_ = other.luhnCheckResult_;
      mifareUid_ = other.mifareUid_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      // OnConstruction has already run through this(), so any implementation sees a second call
      // here after the fields are copied.
      OnConstruction();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CrdData Clone() {
      return new CrdData(this);
    }

    /// <summary>Field number for the "Atr" field.</summary>
    public const int AtrFieldNumber = 1;
    /// <summary>
    /// Returned by the getter while Atr is unset; it is never written to the wire because
    /// serialization checks HasAtr, not the value.
    /// </summary>
    private readonly static string AtrDefaultValue = "";

    private string atr_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Atr {
      // A null backing field means unset, so callers never receive null from this property.
      get { return atr_ ?? AtrDefaultValue; }
      set {
        // Assigning null throws instead of unsetting; ClearAtr is the way to unset. Assigning ""
        // marks the field present, so it is then written as tag 10 with zero length.
        atr_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "Atr" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasAtr {
      // Presence depends only on null-ness, so an explicitly assigned empty string counts as set.
      get { return atr_ != null; }
    }
    /// <summary>Clears the value of the "Atr" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearAtr() {
      // After this call the getter returns "" again, and InternalWriteTo and CalculateSize both
      // skip the field.
      atr_ = null;
    }

    /// <summary>Field number for the "Track1Data" field.</summary>
    public const int Track1DataFieldNumber = 2;
    private readonly static string Track1DataDefaultValue = "";

    /// <summary>
    /// Uses the same null-means-unset scheme as atr_, under field number 2 and wire tag 18.
    /// </summary>
    private string track1Data_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Track1Data {
      get { return track1Data_ ?? Track1DataDefaultValue; }
      set {
        track1Data_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "Track1Data" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasTrack1Data {
      get { return track1Data_ != null; }
    }
    /// <summary>Clears the value of the "Track1Data" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearTrack1Data() {
      track1Data_ = null;
    }

    /// <summary>Field number for the "Track2Data" field.</summary>
    public const int Track2DataFieldNumber = 3;
    private readonly static string Track2DataDefaultValue = "";

    /// <summary>
    /// Uses the same null-means-unset scheme, under field number 3 and wire tag 26.
    /// </summary>
    private string track2Data_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Track2Data {
      get { return track2Data_ ?? Track2DataDefaultValue; }
      set {
        track2Data_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "Track2Data" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasTrack2Data {
      get { return track2Data_ != null; }
    }
    /// <summary>Clears the value of the "Track2Data" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearTrack2Data() {
      track2Data_ = null;
    }

    /// <summary>Field number for the "Track3Data" field.</summary>
    public const int Track3DataFieldNumber = 4;
    private readonly static string Track3DataDefaultValue = "";

    /// <summary>
    /// Uses the same null-means-unset scheme, under field number 4 and wire tag 34.
    /// </summary>
    private string track3Data_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Track3Data {
      get { return track3Data_ ?? Track3DataDefaultValue; }
      set {
        track3Data_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "Track3Data" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasTrack3Data {
      get { return track3Data_ != null; }
    }
    /// <summary>Clears the value of the "Track3Data" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearTrack3Data() {
      track3Data_ = null;
    }

    /// <summary>Field number for the "LuhnCheckResult" field.</summary>
    public const int LuhnCheckResultFieldNumber = 8;
    /// <summary>
    /// An unset LuhnCheckResult reads as true, not false, so a parsed message that lacks field 8
    /// reports true.
    /// </summary>
    private readonly static bool LuhnCheckResultDefaultValue = true;

    private bool luhnCheckResult_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool LuhnCheckResult {
      // Presence is decided by bit 1 alone; after ClearLuhnCheckResult the backing value may still
      // hold an old value, which this getter ignores.
      get { if ((_hasBits0 & 1) != 0) { return luhnCheckResult_; } else { return LuhnCheckResultDefaultValue; } }
      set {
        // The bit is set before the value is stored, so even assigning true (equal to the default)
        // or false marks the field present and causes it to be serialized.
        _hasBits0 |= 1;
        luhnCheckResult_ = value;
      }
    }
    /// <summary>Gets whether the "LuhnCheckResult" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasLuhnCheckResult {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "LuhnCheckResult" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLuhnCheckResult() {
      // Only the presence bit is dropped. luhnCheckResult_ keeps its old value, but the getter
      // reports true until the field is set again.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "MifareUid" field.</summary>
    public const int MifareUidFieldNumber = 9;
    private readonly static string MifareUidDefaultValue = "";

    /// <summary>
    /// Uses the same null-means-unset scheme, under field number 9 and wire tag 74.
    /// </summary>
    private string mifareUid_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string MifareUid {
      get { return mifareUid_ ?? MifareUidDefaultValue; }
      set {
        mifareUid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "MifareUid" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasMifareUid {
      get { return mifareUid_ != null; }
    }
    /// <summary>Clears the value of the "MifareUid" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearMifareUid() {
      mifareUid_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as-cast yields null for any other type, which the typed overload turns into false.
      return Equals(other as CrdData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CrdData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Comparison goes through the getters, so an unset string equals an explicitly set "", and
      // string == compares by value, not by reference.
      if (Atr != other.Atr) return false;
      if (Track1Data != other.Track1Data) return false;
      if (Track2Data != other.Track2Data) return false;
      if (Track3Data != other.Track3Data) return false;
      // For the same reason an unset LuhnCheckResult, which reads as true, equals one explicitly
      // set to true.
      if (LuhnCheckResult != other.LuhnCheckResult) return false;
      if (MifareUid != other.MifareUid) return false;
      // The static object.Equals returns true when both sets are null and false when only one is
      // null.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field whose Has flag is true, so unset fields add
      // nothing. XOR also makes the order of fields irrelevant.
      int hash = 1;
      if (HasAtr) hash ^= Atr.GetHashCode();
      if (HasTrack1Data) hash ^= Track1Data.GetHashCode();
      if (HasTrack2Data) hash ^= Track2Data.GetHashCode();
      if (HasTrack3Data) hash ^= Track3Data.GetHashCode();
      if (HasLuhnCheckResult) hash ^= LuhnCheckResult.GetHashCode();
      if (HasMifareUid) hash ^= MifareUid.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces the JSON-style text shown by the DebuggerDisplay attribute on the class.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage hands back to InternalWriteTo through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasAtr) {
        // Tag 10 is field 1 shifted left three bits with wire type 2 (length-delimited). Fields
        // are emitted in ascending field-number order.
        output.WriteRawTag(10);
        output.WriteString(Atr);
      }
      if (HasTrack1Data) {
        output.WriteRawTag(18);
        output.WriteString(Track1Data);
      }
      if (HasTrack2Data) {
        output.WriteRawTag(26);
        output.WriteString(Track2Data);
      }
      if (HasTrack3Data) {
        output.WriteRawTag(34);
        output.WriteString(Track3Data);
      }
      if (HasLuhnCheckResult) {
        // Tag 64 is field 8 shifted left three bits with wire type 0 (varint).
        output.WriteRawTag(64);
        output.WriteBool(LuhnCheckResult);
      }
      if (HasMifareUid) {
        // Tag 74 is field 9 shifted left three bits with wire type 2.
        output.WriteRawTag(74);
        output.WriteString(MifareUid);
      }
      if (_unknownFields != null) {
        // Unknown fields are always written after every known field, whatever position they had in
        // the input.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The total must equal the bytes InternalWriteTo emits, so a change to one method needs the
      // same change in the other.
      int size = 0;
      if (HasAtr) {
        // Each tag here is below 128 and so fits in one byte; ComputeStringSize adds the length
        // prefix and the UTF-8 bytes. For example, Atr "3B00" gives 1 + (1 + 4) = 6.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Atr);
      }
      if (HasTrack1Data) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Track1Data);
      }
      if (HasTrack2Data) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Track2Data);
      }
      if (HasTrack3Data) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Track3Data);
      }
      if (HasLuhnCheckResult) {
        // One byte for tag 64 plus one byte for the bool's varint, whether the value is true or
        // false.
        size += 1 + 1;
      }
      if (HasMifareUid) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MifareUid);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CrdData other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only fields present in other overwrite this one. If this Atr is "A" and other's Atr is
      // unset, Atr stays "A".
      if (other.HasAtr) {
        Atr = other.Atr;
      }
      if (other.HasTrack1Data) {
        Track1Data = other.Track1Data;
      }
      if (other.HasTrack2Data) {
        Track2Data = other.Track2Data;
      }
      if (other.HasTrack3Data) {
        Track3Data = other.Track3Data;
      }
      if (other.HasLuhnCheckResult) {
        // Presence, not value, decides the copy, so a set false replaces a set or default true.
        LuhnCheckResult = other.LuhnCheckResult;
      }
      if (other.HasMifareUid) {
        MifareUid = other.MifareUid;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls back into InternalMergeFrom below.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. Parsing merges into current
      // state, and if a field appears twice, the later value wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below goes here, including a known field number sent with a
            // different wire type, such as tag 8 for field 1.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Atr = input.ReadString();
            break;
          }
          case 18: {
            Track1Data = input.ReadString();
            break;
          }
          case 26: {
            Track2Data = input.ReadString();
            break;
          }
          case 34: {
            Track3Data = input.ReadString();
            break;
          }
          case 64: {
            // Sets the presence bit through the property, so a false value read from the wire
            // still counts as set.
            LuhnCheckResult = input.ReadBool();
            break;
          }
          case 74: {
            MifareUid = input.ReadString();
            break;
          }
        }
      }
    }

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ReqCrdIsInserted : pb::IMessage<ReqCrdIsInserted>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory creates an empty ReqCrdIsInserted.
    /// </summary>
    private static readonly pb::MessageParser<ReqCrdIsInserted> _parser = new pb::MessageParser<ReqCrdIsInserted>(() => new ReqCrdIsInserted());
    /// <summary>
    /// The only state this message carries; it stays null unless unrecognized tags are read or
    /// merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ReqCrdIsInserted> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::PelvaRex.AndroidCardreaderReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReqCrdIsInserted() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReqCrdIsInserted(ReqCrdIsInserted other) : this() {
      // With no declared fields, copying consists only of the unknown-field set.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      OnConstruction();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReqCrdIsInserted Clone() {
      return new ReqCrdIsInserted(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ReqCrdIsInserted);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ReqCrdIsInserted other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Two instances are equal exactly when their unknown fields are equal; two freshly built
      // requests compare equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // A message with no unknown fields always hashes to 1.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A fresh request serializes to zero bytes, and only unknown fields add any output.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      // Returns 0 for a fresh instance, consistent with InternalWriteTo writing nothing.
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ReqCrdIsInserted other) {
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Every tag lands here because no fields are declared, so all input is kept as unknown
          // fields.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
        }
      }
    }

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ResCrdIsInserted : pb::IMessage<ResCrdIsInserted>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory creates a ResCrdIsInserted with an empty CrdType list.
    /// </summary>
    private static readonly pb::MessageParser<ResCrdIsInserted> _parser = new pb::MessageParser<ResCrdIsInserted>(() => new ResCrdIsInserted());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ResCrdIsInserted> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::PelvaRex.AndroidCardreaderReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResCrdIsInserted() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResCrdIsInserted(ResCrdIsInserted other) : this() {
      // RepeatedField.Clone gives the copy its own list, so adding to or clearing one message's
      // CrdType does not change the other's.
      crdType_ = other.crdType_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      OnConstruction();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResCrdIsInserted Clone() {
      return new ResCrdIsInserted(this);
    }

    /// <summary>Field number for the "CrdType" field.</summary>
    public const int CrdTypeFieldNumber = 1;
    /// <summary>
    /// Codec tag 8 is field 1 with wire type 0. Enum values are converted by plain int casts in
    /// both directions, so a number with no named ECardTypes member is kept as that number rather
    /// than rejected.
    /// </summary>
    private static readonly pb::FieldCodec<global::PelvaRex.ECardTypes> _repeated_crdType_codec
        = pb::FieldCodec.ForEnum(8, x => (int) x, x => (global::PelvaRex.ECardTypes) x);
    /// <summary>
    /// Readonly and created empty, so CrdType is never null. Callers change it through the list
    /// itself, by Add, Remove or Clear, because the property has no setter.
    /// </summary>
    private readonly pbc::RepeatedField<global::PelvaRex.ECardTypes> crdType_ = new pbc::RepeatedField<global::PelvaRex.ECardTypes>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::PelvaRex.ECardTypes> CrdType {
      get { return crdType_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ResCrdIsInserted);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ResCrdIsInserted other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality checks count and elements position by position, so the same values
      // in a different order are unequal.
      if(!crdType_.Equals(other.crdType_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The list's hash is always mixed in, even when the list is empty.
      hash ^= crdType_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // With a varint codec tag, each element is written as its own tag-plus-value pair; an empty
      // list writes nothing.
      crdType_.WriteTo(ref output, _repeated_crdType_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      // Uses the same codec as InternalWriteTo so the computed size matches the written bytes.
      size += crdType_.CalculateSize(_repeated_crdType_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ResCrdIsInserted other) {
      if (other == null) {
        return;
      }
      // Appends rather than replaces: merging a message holding [A] into one holding [B] yields
      // [B, A].
      crdType_.Add(other.crdType_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Accepts both tag 10 (packed, a length-delimited run of varints) and tag 8 (a single
          // varint), so either encoding parses. Each occurrence appends to the list.
          case 10:
          case 8: {
            crdType_.AddEntriesFrom(ref input, _repeated_crdType_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
