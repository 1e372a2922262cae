/*
 * Reads and writes the FlatBuffers form of a device channel and of its force ranges, plus a
 * mutable object form of each for code that builds or edits them. The reader structs point
 * straight into a ByteBuffer at a position set by GetRoot or __assign, and return defaults for
 * fields the table lacks. Building goes bottom-up: the name string and range vectors are written
 * first, then CreateDeviceChannel opens the table, adds the fields and closes it. Pack runs that
 * order from a DeviceChannelT, UnPack copies a table back into one, and DeviceChannelVerify checks
 * a table's bounds before it is read.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

/// <summary>
/// A force range of a channel, from Min to Max in the channel's unit.
/// </summary>
public struct DeviceChannelRange : IFlatbufferObject
{
  /// <summary>
  /// Holds only a buffer and a position and copies no data, so every property reads the buffer
  /// again.
  /// </summary>
  private Struct __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Struct(_i, _bb); }
  /// <summary>
  /// On a struct this returns a copy carrying the new position, which is how the vector accessors
  /// hand out one range per element.
  /// </summary>
  public DeviceChannelRange __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// A range takes 16 bytes inline, with Min at offset 0 and Max at offset 8 from the struct's
  /// start.
  /// </summary>
  public double Min { get { return __p.bb.GetDouble(__p.bb_pos + 0); } }
  public double Max { get { return __p.bb.GetDouble(__p.bb_pos + 8); } }

  public static Offset<DeviceChannelRange> CreateDeviceChannelRange(FlatBufferBuilder builder, double Min, double Max) {
    // Aligns to 8 and reserves 16 bytes; the builder writes back to front, so Max goes in first
    // and Min ends at the lower address, offset 0.
    builder.Prep(8, 16);
    builder.PutDouble(Max);
    builder.PutDouble(Min);
    return new Offset<DeviceChannelRange>(builder.Offset);
  }
  public DeviceChannelRangeT UnPack() {
    var _o = new DeviceChannelRangeT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(DeviceChannelRangeT _o) {
    _o.Min = this.Min;
    _o.Max = this.Max;
  }
  public static Offset<DeviceChannelRange> Pack(FlatBufferBuilder builder, DeviceChannelRangeT _o) {
    // A null object yields the default offset and writes nothing.
    if (_o == null) return default(Offset<DeviceChannelRange>);
    return CreateDeviceChannelRange(
      builder,
      _o.Min,
      _o.Max);
  }
}

public class DeviceChannelRangeT
{
  public double Min { get; set; }
  public double Max { get; set; }

  public DeviceChannelRangeT() {
    this.Min = 0.0;
    this.Max = 0.0;
  }
}


/// <summary>
/// One channel of a device: its name and number (1-based), what it measures, its units, and the
/// index of its current range in AvailableRanges.
/// </summary>
public struct DeviceChannel : IFlatbufferObject
{
  /// <summary>
  /// Reads field positions through the table's vtable; unlike the inline range struct, any field
  /// here may be missing.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  /// <summary>
  /// Referencing this marker method ties the code to a matching FlatBuffers library; the call does
  /// nothing else.
  /// </summary>
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static DeviceChannel GetRootAsDeviceChannel(ByteBuffer _bb) { return GetRootAsDeviceChannel(_bb, new DeviceChannel()); }
  /// <summary>
  /// The buffer's current Position must hold a 32-bit offset to the root table: with Position 0 and
  /// a stored 12, the table starts at byte 12.
  /// </summary>
  public static DeviceChannel GetRootAsDeviceChannel(ByteBuffer _bb, DeviceChannel obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public DeviceChannel __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vtable slots sit at 4 + 2 × field id, so Name (field 0) is at 4 and Range (field 5) at 14;
  /// __offset returns 0 for a missing field, which gives null here.
  /// </summary>
  public string Name { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public byte[] GetNameArray() { return __p.__vector_as_array<byte>(4); }
  public ushort Number { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetUshort(o + __p.bb_pos) : (ushort)0; } }
  /// <summary>
  /// Enums are stored as one signed byte and cast back, so a byte that names no enum member is
  /// passed through unchanged.
  /// </summary>
  public PELRETO.Flatbuffers.ChannelTypes ChannelType { get { int o = __p.__offset(8); return o != 0 ? (PELRETO.Flatbuffers.ChannelTypes)__p.bb.GetSbyte(o + __p.bb_pos) : PELRETO.Flatbuffers.ChannelTypes.CV_UNKNOWN; } }
  public PELRETO.Flatbuffers.ForceUnit Unit { get { int o = __p.__offset(10); return o != 0 ? (PELRETO.Flatbuffers.ForceUnit)__p.bb.GetSbyte(o + __p.bb_pos) : PELRETO.Flatbuffers.ForceUnit.Unknown; } }
  public PELRETO.Flatbuffers.ForceUnit UnitUi { get { int o = __p.__offset(12); return o != 0 ? (PELRETO.Flatbuffers.ForceUnit)__p.bb.GetSbyte(o + __p.bb_pos) : PELRETO.Flatbuffers.ForceUnit.Unknown; } }
  /// <summary>
  /// By the type's own description this indexes AvailableRanges, but nothing here checks it against
  /// AvailableRangesLength.
  /// </summary>
  public ushort Range { get { int o = __p.__offset(14); return o != 0 ? __p.bb.GetUshort(o + __p.bb_pos) : (ushort)0; } }
  /// <summary>
  /// Element j starts at the vector's data plus j × 16, so element 2 is 32 bytes in; j must stay
  /// below AvailableRangesLength, and null is returned only when the field is absent.
  /// </summary>
  public PELRETO.Flatbuffers.DeviceChannelRange? AvailableRanges(int j) { int o = __p.__offset(16); return o != 0 ? (PELRETO.Flatbuffers.DeviceChannelRange?)(new PELRETO.Flatbuffers.DeviceChannelRange()).__assign(__p.__vector(o) + j * 16, __p.bb) : null; }
  public int AvailableRangesLength { get { int o = __p.__offset(16); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// A separate vector with the same 16-byte layout, read and written independently of
  /// AvailableRanges.
  /// </summary>
  public PELRETO.Flatbuffers.DeviceChannelRange? AvailableRangesUi(int j) { int o = __p.__offset(18); return o != 0 ? (PELRETO.Flatbuffers.DeviceChannelRange?)(new PELRETO.Flatbuffers.DeviceChannelRange()).__assign(__p.__vector(o) + j * 16, __p.bb) : null; }
  public int AvailableRangesUiLength { get { int o = __p.__offset(18); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// Stored as a byte: any nonzero value reads as true, and a missing field reads as false.
  /// </summary>
  public bool CanChangeForceRange { get { int o = __p.__offset(20); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  /// <summary>
  /// The name and both vectors must already be in the builder, because nothing else can be built
  /// while a table is open; Pack does this first.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.DeviceChannel> CreateDeviceChannel(FlatBufferBuilder builder,
      StringOffset nameOffset = default(StringOffset),
      ushort number = 0,
      PELRETO.Flatbuffers.ChannelTypes channel_type = PELRETO.Flatbuffers.ChannelTypes.CV_UNKNOWN,
      PELRETO.Flatbuffers.ForceUnit unit = PELRETO.Flatbuffers.ForceUnit.Unknown,
      PELRETO.Flatbuffers.ForceUnit unit_ui = PELRETO.Flatbuffers.ForceUnit.Unknown,
      ushort range = 0,
      VectorOffset available_rangesOffset = default(VectorOffset),
      VectorOffset available_ranges_uiOffset = default(VectorOffset),
      bool can_change_force_range = false) {
    builder.StartTable(9);
    // Fields are added largest first (4-byte offsets, then 2-byte numbers, then 1-byte values) to
    // keep padding small; each field's slot comes from its id, not from this order.
    DeviceChannel.AddAvailableRangesUi(builder, available_ranges_uiOffset);
    DeviceChannel.AddAvailableRanges(builder, available_rangesOffset);
    DeviceChannel.AddName(builder, nameOffset);
    DeviceChannel.AddRange(builder, range);
    DeviceChannel.AddNumber(builder, number);
    DeviceChannel.AddCanChangeForceRange(builder, can_change_force_range);
    DeviceChannel.AddUnitUi(builder, unit_ui);
    DeviceChannel.AddUnit(builder, unit);
    DeviceChannel.AddChannelType(builder, channel_type);
    return DeviceChannel.EndDeviceChannel(builder);
  }

  /// <summary>
  /// The slot count must cover the highest field id, 8.
  /// </summary>
  public static void StartDeviceChannel(FlatBufferBuilder builder) { builder.StartTable(9); }
  /// <summary>
  /// Each Add passes the field's default, and a value equal to it is not written, so a zero Number
  /// or an empty offset leaves the field absent and it reads back as the default.
  /// </summary>
  public static void AddName(FlatBufferBuilder builder, StringOffset nameOffset) { builder.AddOffset(0, nameOffset.Value, 0); }
  public static void AddNumber(FlatBufferBuilder builder, ushort number) { builder.AddUshort(1, number, 0); }
  public static void AddChannelType(FlatBufferBuilder builder, PELRETO.Flatbuffers.ChannelTypes channelType) { builder.AddSbyte(2, (sbyte)channelType, 0); }
  public static void AddUnit(FlatBufferBuilder builder, PELRETO.Flatbuffers.ForceUnit unit) { builder.AddSbyte(3, (sbyte)unit, 0); }
  public static void AddUnitUi(FlatBufferBuilder builder, PELRETO.Flatbuffers.ForceUnit unitUi) { builder.AddSbyte(4, (sbyte)unitUi, 0); }
  public static void AddRange(FlatBufferBuilder builder, ushort range) { builder.AddUshort(5, range, 0); }
  public static void AddAvailableRanges(FlatBufferBuilder builder, VectorOffset availableRangesOffset) { builder.AddOffset(6, availableRangesOffset.Value, 0); }
  /// <summary>
  /// Element size 16, alignment 8; after this the caller writes numElems ranges in reverse order
  /// and finishes with EndVector.
  /// </summary>
  public static void StartAvailableRangesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(16, numElems, 8); }
  public static void AddAvailableRangesUi(FlatBufferBuilder builder, VectorOffset availableRangesUiOffset) { builder.AddOffset(7, availableRangesUiOffset.Value, 0); }
  public static void StartAvailableRangesUiVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(16, numElems, 8); }
  public static void AddCanChangeForceRange(FlatBufferBuilder builder, bool canChangeForceRange) { builder.AddBool(8, canChangeForceRange, false); }
  public static Offset<PELRETO.Flatbuffers.DeviceChannel> EndDeviceChannel(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.DeviceChannel>(o);
  }
  public DeviceChannelT UnPack() {
    var _o = new DeviceChannelT();
    this.UnPackTo(_o);
    return _o;
  }
  /// <summary>
  /// The lists are always created, so a missing vector unpacks as an empty list, never null.
  /// </summary>
  public void UnPackTo(DeviceChannelT _o) {
    _o.Name = this.Name;
    _o.Number = this.Number;
    _o.ChannelType = this.ChannelType;
    _o.Unit = this.Unit;
    _o.UnitUi = this.UnitUi;
    _o.Range = this.Range;
    _o.AvailableRanges = new List<PELRETO.Flatbuffers.DeviceChannelRangeT>();
    for (var _j = 0; _j < this.AvailableRangesLength; ++_j) {_o.AvailableRanges.Add(this.AvailableRanges(_j).HasValue ? this.AvailableRanges(_j).Value.UnPack() : null);}
    _o.AvailableRangesUi = new List<PELRETO.Flatbuffers.DeviceChannelRangeT>();
    for (var _j = 0; _j < this.AvailableRangesUiLength; ++_j) {_o.AvailableRangesUi.Add(this.AvailableRangesUi(_j).HasValue ? this.AvailableRangesUi(_j).Value.UnPack() : null);}
    _o.CanChangeForceRange = this.CanChangeForceRange;
  }
  public static Offset<PELRETO.Flatbuffers.DeviceChannel> Pack(FlatBufferBuilder builder, DeviceChannelT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.DeviceChannel>);
    // The string and both vectors are written before CreateDeviceChannel opens the table.
    var _name = _o.Name == null ? default(StringOffset) : builder.CreateString(_o.Name);
    var _available_ranges = default(VectorOffset);
    // A null list leaves the field absent and an empty one writes an empty vector; both unpack as
    // an empty list.
    if (_o.AvailableRanges != null) {
      StartAvailableRangesVector(builder, _o.AvailableRanges.Count);
      // Walks backwards because the builder grows from the end: ranges A, B, C are written as C,
      // B, A and read back as A, B, C.
      for (var _j = _o.AvailableRanges.Count - 1; _j >= 0; --_j) { DeviceChannelRange.Pack(builder, _o.AvailableRanges[_j]); }
      _available_ranges = builder.EndVector();
    }
    var _available_ranges_ui = default(VectorOffset);
    if (_o.AvailableRangesUi != null) {
      StartAvailableRangesUiVector(builder, _o.AvailableRangesUi.Count);
      for (var _j = _o.AvailableRangesUi.Count - 1; _j >= 0; --_j) { DeviceChannelRange.Pack(builder, _o.AvailableRangesUi[_j]); }
      _available_ranges_ui = builder.EndVector();
    }
    return CreateDeviceChannel(
      builder,
      _name,
      _o.Number,
      _o.ChannelType,
      _o.Unit,
      _o.UnitUi,
      _o.Range,
      _available_ranges,
      _available_ranges_ui,
      _o.CanChangeForceRange);
  }
}

/// <summary>
/// Mutable object form whose constructor values match what absent fields read as, except the lists,
/// which start null.
/// </summary>
public class DeviceChannelT
{
  public string Name { get; set; }
  public ushort Number { get; set; }
  public PELRETO.Flatbuffers.ChannelTypes ChannelType { get; set; }
  public PELRETO.Flatbuffers.ForceUnit Unit { get; set; }
  public PELRETO.Flatbuffers.ForceUnit UnitUi { get; set; }
  public ushort Range { get; set; }
  public List<PELRETO.Flatbuffers.DeviceChannelRangeT> AvailableRanges { get; set; }
  public List<PELRETO.Flatbuffers.DeviceChannelRangeT> AvailableRangesUi { get; set; }
  public bool CanChangeForceRange { get; set; }

  public DeviceChannelT() {
    this.Name = null;
    this.Number = 0;
    this.ChannelType = PELRETO.Flatbuffers.ChannelTypes.CV_UNKNOWN;
    this.Unit = PELRETO.Flatbuffers.ForceUnit.Unknown;
    this.UnitUi = PELRETO.Flatbuffers.ForceUnit.Unknown;
    this.Range = 0;
    this.AvailableRanges = null;
    this.AvailableRangesUi = null;
    this.CanChangeForceRange = false;
  }
}

static public class DeviceChannelVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Checks that each present field lies inside the buffer with the given size and alignment;
    // false marks every field as optional, and the && chain stops at the first failure. The range
    // vectors are checked as raw 16-byte elements.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Name*/, false)
      && verifier.VerifyField(tablePos, 6 /*Number*/, 2 /*ushort*/, 2, false)
      && verifier.VerifyField(tablePos, 8 /*ChannelType*/, 1 /*PELRETO.Flatbuffers.ChannelTypes*/, 1, false)
      && verifier.VerifyField(tablePos, 10 /*Unit*/, 1 /*PELRETO.Flatbuffers.ForceUnit*/, 1, false)
      && verifier.VerifyField(tablePos, 12 /*UnitUi*/, 1 /*PELRETO.Flatbuffers.ForceUnit*/, 1, false)
      && verifier.VerifyField(tablePos, 14 /*Range*/, 2 /*ushort*/, 2, false)
      && verifier.VerifyVectorOfData(tablePos, 16 /*AvailableRanges*/, 16 /*PELRETO.Flatbuffers.DeviceChannelRange*/, false)
      && verifier.VerifyVectorOfData(tablePos, 18 /*AvailableRangesUi*/, 16 /*PELRETO.Flatbuffers.DeviceChannelRange*/, false)
      && verifier.VerifyField(tablePos, 20 /*CanChangeForceRange*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
