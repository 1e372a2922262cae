/*
 * Reads and writes a FlatBuffers table holding a device id, a command number and a vector of
 * ChannelValues tables. The ChannelValuesUpdate struct is a zero-copy view over a ByteBuffer,
 * ChannelValuesUpdateT is a plain object copy, and UnPack and Pack convert between the two by
 * recursing into ChannelValues for each vector element. A hand-built table goes
 * StartChannelValuesUpdate, the Add calls, then EndChannelValuesUpdate, with the value vector
 * finished before the table is started. ChannelValuesUpdateVerify checks a received buffer's
 * layout before the accessors read it.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct ChannelValuesUpdate : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ChannelValuesUpdate GetRootAsChannelValuesUpdate(ByteBuffer _bb) { return GetRootAsChannelValuesUpdate(_bb, new ChannelValuesUpdate()); }
  /// <summary>
  /// The four bytes at the buffer's Position hold the root table's offset relative to that
  /// position, so a stored 12 with Position 100 places the table at 112.
  /// </summary>
  public static ChannelValuesUpdate GetRootAsChannelValuesUpdate(ByteBuffer _bb, ChannelValuesUpdate obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ChannelValuesUpdate __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public ulong DeviceId { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public ushort Cmd { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetUshort(o + __p.bb_pos) : (ushort)0; } }
  /// <summary>
  /// Each element is a 4-byte relative offset; element j sits at vector start plus j*4, and
  /// __indirect follows it to the child table. j is not range-checked here, so callers keep it
  /// below ValueLength. Returns null only when the whole vector is absent.
  /// </summary>
  public ChannelValues? Value(int j) { int o = __p.__offset(8); return o != 0 ? (ChannelValues?)(new ChannelValues()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int ValueLength { get { int o = __p.__offset(8); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// Fields go in from 8-byte to 4-byte to 2-byte so the builder inserts less alignment padding;
  /// valueOffset must come from a vector already finished on the same builder.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.ChannelValuesUpdate> CreateChannelValuesUpdate(FlatBufferBuilder builder,
      ulong device_id = 0,
      ushort cmd = 0,
      VectorOffset valueOffset = default(VectorOffset)) {
    builder.StartTable(3);
    ChannelValuesUpdate.AddDeviceId(builder, device_id);
    ChannelValuesUpdate.AddValue(builder, valueOffset);
    ChannelValuesUpdate.AddCmd(builder, cmd);
    return ChannelValuesUpdate.EndChannelValuesUpdate(builder);
  }

  public static void StartChannelValuesUpdate(FlatBufferBuilder builder) { builder.StartTable(3); }
  public static void AddDeviceId(FlatBufferBuilder builder, ulong deviceId) { builder.AddUlong(0, deviceId, 0); }
  public static void AddCmd(FlatBufferBuilder builder, ushort cmd) { builder.AddUshort(1, cmd, 0); }
  public static void AddValue(FlatBufferBuilder builder, VectorOffset valueOffset) { builder.AddOffset(2, valueOffset.Value, 0); }
  /// <summary>
  /// FlatBuffers builds back to front, so offsets are added from the last element to the first,
  /// leaving data[0] at index 0.
  /// </summary>
  public static VectorOffset CreateValueVector(FlatBufferBuilder builder, Offset<PELRETO.Flatbuffers.ChannelValues>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateValueVectorBlock(FlatBufferBuilder builder, Offset<PELRETO.Flatbuffers.ChannelValues>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateValueVectorBlock(FlatBufferBuilder builder, ArraySegment<Offset<PELRETO.Flatbuffers.ChannelValues>> data) { builder.StartVector(4, data.Count, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateValueVectorBlock(FlatBufferBuilder builder, IntPtr dataPtr, int sizeInBytes) { builder.StartVector(1, sizeInBytes, 1); builder.Add<Offset<PELRETO.Flatbuffers.ChannelValues>>(dataPtr, sizeInBytes); return builder.EndVector(); }
  public static void StartValueVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<PELRETO.Flatbuffers.ChannelValuesUpdate> EndChannelValuesUpdate(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.ChannelValuesUpdate>(o);
  }
  public ChannelValuesUpdateT UnPack() {
    var _o = new ChannelValuesUpdateT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(ChannelValuesUpdateT _o) {
    _o.DeviceId = this.DeviceId;
    _o.Cmd = this.Cmd;
    // A fresh list is made even when the vector is absent, so a packed null Value comes back as an
    // empty list, not null.
    _o.Value = new List<PELRETO.Flatbuffers.ChannelValuesT>();
    for (var _j = 0; _j < this.ValueLength; ++_j) {_o.Value.Add(this.Value(_j).HasValue ? this.Value(_j).Value.UnPack() : null);}
  }
  public static Offset<PELRETO.Flatbuffers.ChannelValuesUpdate> Pack(FlatBufferBuilder builder, ChannelValuesUpdateT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.ChannelValuesUpdate>);
    var _value = default(VectorOffset);
    if (_o.Value != null) {
      var __value = new Offset<PELRETO.Flatbuffers.ChannelValues>[_o.Value.Count];
      // Child tables are packed first because the builder cannot start an object while a table is
      // open; three children are written in order 0, 1, 2 and CreateValueVector then stores their
      // offsets reversed.
      for (var _j = 0; _j < __value.Length; ++_j) { __value[_j] = PELRETO.Flatbuffers.ChannelValues.Pack(builder, _o.Value[_j]); }
      _value = PELRETO.Flatbuffers.ChannelValuesUpdate.CreateValueVector(builder, __value);
    }
    return CreateChannelValuesUpdate(
      builder,
      _o.DeviceId,
      _o.Cmd,
      _value);
  }
}

public class ChannelValuesUpdateT
{
  public ulong DeviceId { get; set; }
  public ushort Cmd { get; set; }
  public List<PELRETO.Flatbuffers.ChannelValuesT> Value { get; set; }

  public ChannelValuesUpdateT() {
    this.DeviceId = 0;
    this.Cmd = 0;
    this.Value = null;
  }
}

static public class ChannelValuesUpdateVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Each check gives the vtable offset, the field size and alignment, and false for an optional
    // field; the vector check also runs ChannelValuesVerify on every element, and the chain stops
    // at the first failure.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*DeviceId*/, 8 /*ulong*/, 8, false)
      && verifier.VerifyField(tablePos, 6 /*Cmd*/, 2 /*ushort*/, 2, false)
      && verifier.VerifyVectorOfTables(tablePos, 8 /*Value*/, PELRETO.Flatbuffers.ChannelValuesVerify.Verify, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
