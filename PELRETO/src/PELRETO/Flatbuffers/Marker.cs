namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Marker : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Marker GetRootAsMarker(ByteBuffer _bb) { return GetRootAsMarker(_bb, new Marker()); }
  public static Marker GetRootAsMarker(ByteBuffer _bb, Marker obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Marker __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public ulong Sender { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public ulong Receiver { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public uint Channels(int j) { int o = __p.__offset(8); return o != 0 ? __p.bb.GetUint(__p.__vector(o) + j * 4) : (uint)0; }
  public int ChannelsLength { get { int o = __p.__offset(8); return o != 0 ? __p.__vector_len(o) : 0; } }
#if ENABLE_SPAN_T
  public Span<uint> GetChannelsBytes() { return __p.__vector_as_span<uint>(8, 4); }
#else
  public ArraySegment<byte>? GetChannelsBytes() { return __p.__vector_as_arraysegment(8); }
#endif
  public uint[] GetChannelsArray() { return __p.__vector_as_array<uint>(8); }
  public ulong NumberOfSamples { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public string Datetime { get { int o = __p.__offset(12); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetDatetimeBytes() { return __p.__vector_as_span<byte>(12, 1); }
#else
  public ArraySegment<byte>? GetDatetimeBytes() { return __p.__vector_as_arraysegment(12); }
#endif
  public byte[] GetDatetimeArray() { return __p.__vector_as_array<byte>(12); }
  public string Marker_ { get { int o = __p.__offset(14); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetMarkerBytes() { return __p.__vector_as_span<byte>(14, 1); }
#else
  public ArraySegment<byte>? GetMarkerBytes() { return __p.__vector_as_arraysegment(14); }
#endif
  public byte[] GetMarkerArray() { return __p.__vector_as_array<byte>(14); }
  public bool CanMoveMarker { get { int o = __p.__offset(16); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)true; } }

  public static Offset<PELRETO.Flatbuffers.Marker> CreateMarker(FlatBufferBuilder builder,
      ulong sender = 0,
      ulong receiver = 0,
      VectorOffset channelsOffset = default(VectorOffset),
      ulong number_of_samples = 0,
      StringOffset datetimeOffset = default(StringOffset),
      StringOffset markerOffset = default(StringOffset),
      bool can_move_marker = true) {
    builder.StartTable(7);
    Marker.AddNumberOfSamples(builder, number_of_samples);
    Marker.AddReceiver(builder, receiver);
    Marker.AddSender(builder, sender);
    Marker.AddMarker(builder, markerOffset);
    Marker.AddDatetime(builder, datetimeOffset);
    Marker.AddChannels(builder, channelsOffset);
    Marker.AddCanMoveMarker(builder, can_move_marker);
    return Marker.EndMarker(builder);
  }

  public static void StartMarker(FlatBufferBuilder builder) { builder.StartTable(7); }
  public static void AddSender(FlatBufferBuilder builder, ulong sender) { builder.AddUlong(0, sender, 0); }
  public static void AddReceiver(FlatBufferBuilder builder, ulong receiver) { builder.AddUlong(1, receiver, 0); }
  public static void AddChannels(FlatBufferBuilder builder, VectorOffset channelsOffset) { builder.AddOffset(2, channelsOffset.Value, 0); }
  public static VectorOffset CreateChannelsVector(FlatBufferBuilder builder, uint[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddUint(data[i]); return builder.EndVector(); }
  public static VectorOffset CreateChannelsVectorBlock(FlatBufferBuilder builder, uint[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateChannelsVectorBlock(FlatBufferBuilder builder, ArraySegment<uint> data) { builder.StartVector(4, data.Count, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateChannelsVectorBlock(FlatBufferBuilder builder, IntPtr dataPtr, int sizeInBytes) { builder.StartVector(1, sizeInBytes, 1); builder.Add<uint>(dataPtr, sizeInBytes); return builder.EndVector(); }
  public static void StartChannelsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddNumberOfSamples(FlatBufferBuilder builder, ulong numberOfSamples) { builder.AddUlong(3, numberOfSamples, 0); }
  public static void AddDatetime(FlatBufferBuilder builder, StringOffset datetimeOffset) { builder.AddOffset(4, datetimeOffset.Value, 0); }
  public static void AddMarker(FlatBufferBuilder builder, StringOffset markerOffset) { builder.AddOffset(5, markerOffset.Value, 0); }
  public static void AddCanMoveMarker(FlatBufferBuilder builder, bool canMoveMarker) { builder.AddBool(6, canMoveMarker, true); }
  public static Offset<PELRETO.Flatbuffers.Marker> EndMarker(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.Marker>(o);
  }
  public MarkerT UnPack() {
    var _o = new MarkerT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(MarkerT _o) {
    _o.Sender = this.Sender;
    _o.Receiver = this.Receiver;
    _o.Channels = new List<uint>();
    for (var _j = 0; _j < this.ChannelsLength; ++_j) {_o.Channels.Add(this.Channels(_j));}
    _o.NumberOfSamples = this.NumberOfSamples;
    _o.Datetime = this.Datetime;
    _o.Marker_ = this.Marker_;
    _o.CanMoveMarker = this.CanMoveMarker;
  }
  public static Offset<PELRETO.Flatbuffers.Marker> Pack(FlatBufferBuilder builder, MarkerT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.Marker>);
    var _channels = default(VectorOffset);
    if (_o.Channels != null) {
      var __channels = _o.Channels.ToArray();
      _channels = PELRETO.Flatbuffers.Marker.CreateChannelsVector(builder, __channels);
    }
    var _datetime = _o.Datetime == null ? default(StringOffset) : builder.CreateString(_o.Datetime);
    var _marker_ = _o.Marker_ == null ? default(StringOffset) : builder.CreateString(_o.Marker_);
    return CreateMarker(
      builder,
      _o.Sender,
      _o.Receiver,
      _channels,
      _o.NumberOfSamples,
      _datetime,
      _marker_,
      _o.CanMoveMarker);
  }
}

public class MarkerT
{
  public ulong Sender { get; set; }
  public ulong Receiver { get; set; }
  public List<uint> Channels { get; set; }
  public ulong NumberOfSamples { get; set; }
  public string Datetime { get; set; }
  public string Marker_ { get; set; }
  public bool CanMoveMarker { get; set; }

  public MarkerT() {
    this.Sender = 0;
    this.Receiver = 0;
    this.Channels = null;
    this.NumberOfSamples = 0;
    this.Datetime = null;
    this.Marker_ = null;
    this.CanMoveMarker = true;
  }
}

static public class MarkerVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*Sender*/, 8 /*ulong*/, 8, false)
      && verifier.VerifyField(tablePos, 6 /*Receiver*/, 8 /*ulong*/, 8, false)
      && verifier.VerifyVectorOfData(tablePos, 8 /*Channels*/, 4 /*uint*/, false)
      && verifier.VerifyField(tablePos, 10 /*NumberOfSamples*/, 8 /*ulong*/, 8, false)
      && verifier.VerifyString(tablePos, 12 /*Datetime*/, false)
      && verifier.VerifyString(tablePos, 14 /*Marker_*/, false)
      && verifier.VerifyField(tablePos, 16 /*CanMoveMarker*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
