/*
 * Reads and writes the FlatBuffers tables of force samples: a channel table holding a vector of
 * doubles, and two wrappers that hold vectors of those channel tables, one of which adds a probe
 * temperature. The readers are structs that point into a ByteBuffer, and each wrapper follows
 * per-element offsets to reach a channel table. Building goes inside out: each channel's double
 * vector, then its table, then the vector of channel offsets, and last the wrapper table, which is
 * the order Pack follows. UnPack copies a table into the mutable T classes, and the Verify classes
 * check bounds, descending into each channel table.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

/// <summary>
/// The force samples of one channel, in mN, oldest first.
/// </summary>
public struct ForceValueChannel : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ForceValueChannel GetRootAsForceValueChannel(ByteBuffer _bb) { return GetRootAsForceValueChannel(_bb, new ForceValueChannel()); }
  public static ForceValueChannel GetRootAsForceValueChannel(ByteBuffer _bb, ForceValueChannel obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ForceValueChannel __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Element j sits at the vector's data plus j × 8, so sample 3 is 24 bytes in; a missing vector
  /// reads as 0.0 for any j, and j must stay below ForceMnLength.
  /// </summary>
  public double ForceMn(int j) { int o = __p.__offset(4); return o != 0 ? __p.bb.GetDouble(__p.__vector(o) + j * 8) : (double)0; }
  public int ForceMnLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }
  public double[] GetForceMnArray() { return __p.__vector_as_array<double>(4); }

  /// <summary>
  /// The samples vector must be finished before this opens the table.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.ForceValueChannel> CreateForceValueChannel(FlatBufferBuilder builder,
      VectorOffset force_mnOffset = default(VectorOffset)) {
    builder.StartTable(1);
    ForceValueChannel.AddForceMn(builder, force_mnOffset);
    return ForceValueChannel.EndForceValueChannel(builder);
  }

  public static void StartForceValueChannel(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddForceMn(FlatBufferBuilder builder, VectorOffset forceMnOffset) { builder.AddOffset(0, forceMnOffset.Value, 0); }
  /// <summary>
  /// Doubles are added last first because the builder grows from the end: {1.5, 2.5} is written as
  /// 2.5 then 1.5 and reads back as 1.5, 2.5. An empty array still writes an empty vector, unlike a
  /// missing one.
  /// </summary>
  public static VectorOffset CreateForceMnVector(FlatBufferBuilder builder, double[] data) { builder.StartVector(8, data.Length, 8); for (int i = data.Length - 1; i >= 0; i--) builder.AddDouble(data[i]); return builder.EndVector(); }
  /// <summary>
  /// For callers that add numElems doubles themselves, in reverse order, before calling EndVector.
  /// </summary>
  public static void StartForceMnVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(8, numElems, 8); }
  public static Offset<PELRETO.Flatbuffers.ForceValueChannel> EndForceValueChannel(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.ForceValueChannel>(o);
  }
  public ForceValueChannelT UnPack() {
    var _o = new ForceValueChannelT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(ForceValueChannelT _o) {
    // Always a new list, empty when the vector is missing.
    _o.ForceMn = new List<double>();
    for (var _j = 0; _j < this.ForceMnLength; ++_j) {_o.ForceMn.Add(this.ForceMn(_j));}
  }
  public static Offset<PELRETO.Flatbuffers.ForceValueChannel> Pack(FlatBufferBuilder builder, ForceValueChannelT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.ForceValueChannel>);
    var _force_mn = default(VectorOffset);
    // A null list leaves the field out and an empty one writes an empty vector; both unpack to an
    // empty list.
    if (_o.ForceMn != null) {
      var __force_mn = _o.ForceMn.ToArray();
      _force_mn = CreateForceMnVector(builder, __force_mn);
    }
    return CreateForceValueChannel(
      builder,
      _force_mn);
  }
}

/// <summary>
/// ForceMn starts null, which Pack writes as an absent vector.
/// </summary>
public class ForceValueChannelT
{
  public List<double> ForceMn { get; set; }

  public ForceValueChannelT() {
    this.ForceMn = null;
  }
}

static public class ForceValueChannelVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyVectorOfData(tablePos, 4 /*ForceMn*/, 8 /*double*/, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// One force telegram of a device: an entry per channel, in channel order.
/// </summary>
public struct ForceValueChannels : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ForceValueChannels GetRootAsForceValueChannels(ByteBuffer _bb) { return GetRootAsForceValueChannels(_bb, new ForceValueChannels()); }
  public static ForceValueChannels GetRootAsForceValueChannels(ByteBuffer _bb, ForceValueChannels obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ForceValueChannels __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// The vector holds 4-byte offsets; __indirect adds the offset stored at element j to that
  /// element's own position to reach the channel table. Null is returned only when the field is
  /// missing.
  /// </summary>
  public PELRETO.Flatbuffers.ForceValueChannel? Channels(int j) { int o = __p.__offset(4); return o != 0 ? (PELRETO.Flatbuffers.ForceValueChannel?)(new PELRETO.Flatbuffers.ForceValueChannel()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int ChannelsLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<PELRETO.Flatbuffers.ForceValueChannels> CreateForceValueChannels(FlatBufferBuilder builder,
      VectorOffset channelsOffset = default(VectorOffset)) {
    builder.StartTable(1);
    ForceValueChannels.AddChannels(builder, channelsOffset);
    return ForceValueChannels.EndForceValueChannels(builder);
  }

  public static void StartForceValueChannels(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddChannels(FlatBufferBuilder builder, VectorOffset channelsOffset) { builder.AddOffset(0, channelsOffset.Value, 0); }
  /// <summary>
  /// Takes offsets of channel tables that are already finished and writes them in reverse, so
  /// data[0] reads back as channel 0.
  /// </summary>
  public static VectorOffset CreateChannelsVector(FlatBufferBuilder builder, Offset<PELRETO.Flatbuffers.ForceValueChannel>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartChannelsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<PELRETO.Flatbuffers.ForceValueChannels> EndForceValueChannels(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.ForceValueChannels>(o);
  }
  public ForceValueChannelsT UnPack() {
    var _o = new ForceValueChannelsT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(ForceValueChannelsT _o) {
    _o.Channels = new List<PELRETO.Flatbuffers.ForceValueChannelT>();
    for (var _j = 0; _j < this.ChannelsLength; ++_j) {_o.Channels.Add(this.Channels(_j).HasValue ? this.Channels(_j).Value.UnPack() : null);}
  }
  public static Offset<PELRETO.Flatbuffers.ForceValueChannels> Pack(FlatBufferBuilder builder, ForceValueChannelsT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.ForceValueChannels>);
    var _channels = default(VectorOffset);
    if (_o.Channels != null) {
      // Every channel table is packed first, in order, and its offset kept; the offsets vector is
      // started only after all of them exist, because a table cannot be built while a vector is
      // open.
      var __channels = new Offset<PELRETO.Flatbuffers.ForceValueChannel>[_o.Channels.Count];
      for (var _j = 0; _j < __channels.Length; ++_j) { __channels[_j] = PELRETO.Flatbuffers.ForceValueChannel.Pack(builder, _o.Channels[_j]); }
      _channels = CreateChannelsVector(builder, __channels);
    }
    return CreateForceValueChannels(
      builder,
      _channels);
  }
}

public class ForceValueChannelsT
{
  public List<PELRETO.Flatbuffers.ForceValueChannelT> Channels { get; set; }

  public ForceValueChannelsT() {
    this.Channels = null;
  }
}

static public class ForceValueChannelsVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Checks the offsets vector, then each channel table it points to, using
    // ForceValueChannelVerify.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyVectorOfTables(tablePos, 4 /*Channels*/, PELRETO.Flatbuffers.ForceValueChannelVerify.Verify, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// The force telegram of older devices: the channels' force samples and one probe temperature.
/// </summary>
public struct ForceTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ForceTelegram GetRootAsForceTelegram(ByteBuffer _bb) { return GetRootAsForceTelegram(_bb, new ForceTelegram()); }
  public static ForceTelegram GetRootAsForceTelegram(ByteBuffer _bb, ForceTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ForceTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Same layout as ForceValueChannels.Channels: 4-byte offsets, each followed to a
  /// ForceValueChannel table.
  /// </summary>
  public PELRETO.Flatbuffers.ForceValueChannel? Force(int j) { int o = __p.__offset(4); return o != 0 ? (PELRETO.Flatbuffers.ForceValueChannel?)(new PELRETO.Flatbuffers.ForceValueChannel()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int ForceLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// A missing field reads as 0.0, so an absent temperature and a measured 0.0 cannot be told
  /// apart.
  /// </summary>
  public double ProbeTemp { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetDouble(o + __p.bb_pos) : (double)0.0; } }

  public static Offset<PELRETO.Flatbuffers.ForceTelegram> CreateForceTelegram(FlatBufferBuilder builder,
      VectorOffset forceOffset = default(VectorOffset),
      double probe_temp = 0.0) {
    // Two slots, Force as field 0 and ProbeTemp as field 1; the 8-byte double is added before the
    // 4-byte offset to keep padding small.
    builder.StartTable(2);
    ForceTelegram.AddProbeTemp(builder, probe_temp);
    ForceTelegram.AddForce(builder, forceOffset);
    return ForceTelegram.EndForceTelegram(builder);
  }

  public static void StartForceTelegram(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddForce(FlatBufferBuilder builder, VectorOffset forceOffset) { builder.AddOffset(0, forceOffset.Value, 0); }
  public static VectorOffset CreateForceVector(FlatBufferBuilder builder, Offset<PELRETO.Flatbuffers.ForceValueChannel>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartForceVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  /// <summary>
  /// With a default of 0.0, a temperature of exactly 0.0 is not written and reads back through the
  /// missing-field default.
  /// </summary>
  public static void AddProbeTemp(FlatBufferBuilder builder, double probeTemp) { builder.AddDouble(1, probeTemp, 0.0); }
  public static Offset<PELRETO.Flatbuffers.ForceTelegram> EndForceTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.ForceTelegram>(o);
  }
  public ForceTelegramT UnPack() {
    var _o = new ForceTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(ForceTelegramT _o) {
    _o.Force = new List<PELRETO.Flatbuffers.ForceValueChannelT>();
    for (var _j = 0; _j < this.ForceLength; ++_j) {_o.Force.Add(this.Force(_j).HasValue ? this.Force(_j).Value.UnPack() : null);}
    _o.ProbeTemp = this.ProbeTemp;
  }
  public static Offset<PELRETO.Flatbuffers.ForceTelegram> Pack(FlatBufferBuilder builder, ForceTelegramT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.ForceTelegram>);
    var _force = default(VectorOffset);
    if (_o.Force != null) {
      // Channels are packed before the force vector starts, as in ForceValueChannels.Pack, since
      // nested tables cannot be built inside an open vector.
      var __force = new Offset<PELRETO.Flatbuffers.ForceValueChannel>[_o.Force.Count];
      for (var _j = 0; _j < __force.Length; ++_j) { __force[_j] = PELRETO.Flatbuffers.ForceValueChannel.Pack(builder, _o.Force[_j]); }
      _force = CreateForceVector(builder, __force);
    }
    return CreateForceTelegram(
      builder,
      _force,
      _o.ProbeTemp);
  }
}

/// <summary>
/// Force starts null and ProbeTemp 0.0, which Pack turns into an absent vector and an unwritten
/// temperature.
/// </summary>
public class ForceTelegramT
{
  public List<PELRETO.Flatbuffers.ForceValueChannelT> Force { get; set; }
  public double ProbeTemp { get; set; }

  public ForceTelegramT() {
    this.Force = null;
    this.ProbeTemp = 0.0;
  }
}

static public class ForceTelegramVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Checks the force vector and each channel table it points to, then ProbeTemp as an 8-byte,
    // 8-aligned field; none of the fields is required.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyVectorOfTables(tablePos, 4 /*Force*/, PELRETO.Flatbuffers.ForceValueChannelVerify.Verify, false)
      && verifier.VerifyField(tablePos, 6 /*ProbeTemp*/, 8 /*double*/, 8, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
