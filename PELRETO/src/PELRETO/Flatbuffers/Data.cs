/*
 * Reads and writes a FlatBuffers message envelope: a DataType code, two 64-bit time values, a
 * device id, a command number and a union whose payload is one of the listed telegram tables. The
 * union is stored as two fields, a one-byte TelegramData tag and an offset to the payload table,
 * so readers must consult the tag before choosing a payload type. Data is the zero-copy view and
 * DataT the object copy; UnPack and Pack convert between them, switching on the tag and delegating
 * payload packing to TelegramDataUnion. DataVerify checks the layout, including the payload
 * through TelegramDataVerify.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Data : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Data GetRootAsData(ByteBuffer _bb) { return GetRootAsData(_bb, new Data()); }
  public static Data GetRootAsData(ByteBuffer _bb, Data obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Data __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// The enum is stored as a signed byte in slot 4; an absent field gives (DataType)0.
  /// </summary>
  public DataType Type { get { int o = __p.__offset(4); return (DataType)(o != 0 ? __p.bb.GetSbyte(o + __p.bb_pos) : (sbyte)0); } }
  public ulong Time { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public ulong MessageTime { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public ulong Deviceid { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public ushort Cmd { get { int o = __p.__offset(12); return o != 0 ? __p.bb.GetUshort(o + __p.bb_pos) : (ushort)0; } }
  /// <summary>
  /// The property named DataType returns the union tag of type TelegramData, not the DataType enum,
  /// which Type returns; a missing tag reads as 0.
  /// </summary>
  public TelegramData DataType { get { int o = __p.__offset(14); return (TelegramData)(o != 0 ? __p.bb.Get(o + __p.bb_pos) : (byte)0); } }
  /// <summary>
  /// Reads the union slot as whatever TTable the caller names, with no check against the tag, so
  /// naming the wrong type reads another table's bytes under the wrong layout. Returns null only
  /// when the payload field is absent.
  /// </summary>
  public TTable? Data_<TTable>() where TTable : struct, IFlatbufferObject { int o = __p.__offset(16); return o != 0 ? (TTable?)__p.__union<TTable>(o + __p.bb_pos) : null; }
  /// <summary>
  /// Each As accessor unwraps the nullable with .Value, which throws InvalidOperationException when
  /// no payload is stored; check the tag first, for example DataType == TelegramData.force before
  /// Data_Asforce.
  /// </summary>
  public ForceTelegram Data_Asforce() { return Data_<ForceTelegram>().Value; }
  public TypeTelegram Data_Astype() { return Data_<TypeTelegram>().Value; }
  public PhTelegram Data_Asph() { return Data_<PhTelegram>().Value; }
  public TempTelegram Data_Astemp() { return Data_<TempTelegram>().Value; }
  public LogTelegram Data_Aslog() { return Data_<LogTelegram>().Value; }
  public RaaValuesTelegram Data_Asraa() { return Data_<RaaValuesTelegram>().Value; }
  public ForceRanges Data_Asforceranges() { return Data_<ForceRanges>().Value; }
  public RecipeLine Data_Asrecipeline() { return Data_<RecipeLine>().Value; }
  public Protocol Data_Asprotocol() { return Data_<Protocol>().Value; }
  public TempSetup Data_Astempsetup() { return Data_<TempSetup>().Value; }
  public HeatTelegram Data_Asheat() { return Data_<HeatTelegram>().Value; }
  public ValveTimerTelegram Data_Asvalve_timer() { return Data_<ValveTimerTelegram>().Value; }
  public TempOffsetTelegram Data_Astemp_offset() { return Data_<TempOffsetTelegram>().Value; }
  public RecipeOnOff Data_Asrecipe_on() { return Data_<RecipeOnOff>().Value; }
  public ForceValueChannels Data_Asforce_values_channels() { return Data_<ForceValueChannels>().Value; }
  public DeviceInfo Data_Asdevice_info() { return Data_<DeviceInfo>().Value; }
  public ChannelValuesUpdate Data_Aschannel_values() { return Data_<ChannelValuesUpdate>().Value; }
  public Marker Data_Asmarker() { return Data_<Marker>().Value; }

  /// <summary>
  /// dataOffset is a raw int offset to a payload table already finished on this builder, as
  /// TelegramDataUnion.Pack returns, and data_type must name that payload's table type or readers
  /// will misread it.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.Data> CreateData(FlatBufferBuilder builder,
      DataType type = PELRETO.Flatbuffers.DataType.Unknown,
      ulong time = 0,
      ulong message_time = 0,
      ulong deviceid = 0,
      ushort cmd = 0,
      TelegramData data_type = TelegramData.NONE,
      int dataOffset = 0) {
    // Seven slots are reserved; the adds below run from the 8-byte fields through the 4-byte
    // offset and 2-byte command to the 1-byte tag and enum, which keeps alignment padding small.
    // Write order does not change the field numbers each Add passes.
    builder.StartTable(7);
    Data.AddDeviceid(builder, deviceid);
    Data.AddMessageTime(builder, message_time);
    Data.AddTime(builder, time);
    Data.AddData(builder, dataOffset);
    Data.AddCmd(builder, cmd);
    Data.AddDataType(builder, data_type);
    Data.AddType(builder, type);
    return Data.EndData(builder);
  }

  public static void StartData(FlatBufferBuilder builder) { builder.StartTable(7); }
  /// <summary>
  /// Field numbers 0 to 6 map to vtable offsets 4 to 16 by 4 + 2 * field, for example field 6 to
  /// offset 16, matching the readers above.
  /// </summary>
  public static void AddType(FlatBufferBuilder builder, DataType type) { builder.AddSbyte(0, (sbyte)type, 0); }
  public static void AddTime(FlatBufferBuilder builder, ulong time) { builder.AddUlong(1, time, 0); }
  public static void AddMessageTime(FlatBufferBuilder builder, ulong messageTime) { builder.AddUlong(2, messageTime, 0); }
  public static void AddDeviceid(FlatBufferBuilder builder, ulong deviceid) { builder.AddUlong(3, deviceid, 0); }
  public static void AddCmd(FlatBufferBuilder builder, ushort cmd) { builder.AddUshort(4, cmd, 0); }
  public static void AddDataType(FlatBufferBuilder builder, TelegramData dataType) { builder.AddByte(5, (byte)dataType, 0); }
  /// <summary>
  /// A zero offset equals the default and is not written, so a message without payload has no slot
  /// 16.
  /// </summary>
  public static void AddData(FlatBufferBuilder builder, int dataOffset) { builder.AddOffset(6, dataOffset, 0); }
  public static Offset<PELRETO.Flatbuffers.Data> EndData(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.Data>(o);
  }
  public DataT UnPack() {
    var _o = new DataT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(DataT _o) {
    _o.Type = this.Type;
    _o.Time = this.Time;
    _o.MessageTime = this.MessageTime;
    _o.Deviceid = this.Deviceid;
    _o.Cmd = this.Cmd;
    _o.Data_ = new PELRETO.Flatbuffers.TelegramDataUnion();
    _o.Data_.Type = this.DataType;
    // The tag picks which table type to read and unpack; an absent payload leaves Value null.
    switch (this.DataType) {
      case TelegramData.force: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.ForceTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.ForceTelegram>().Value.UnPack() : null; break;
      case TelegramData.type: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.TypeTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.TypeTelegram>().Value.UnPack() : null; break;
      case TelegramData.ph: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.PhTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.PhTelegram>().Value.UnPack() : null; break;
      case TelegramData.temp: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.TempTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.TempTelegram>().Value.UnPack() : null; break;
      case TelegramData.log: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.LogTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.LogTelegram>().Value.UnPack() : null; break;
      case TelegramData.raa: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.RaaValuesTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.RaaValuesTelegram>().Value.UnPack() : null; break;
      case TelegramData.forceranges: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.ForceRanges>().HasValue ? this.Data_<PELRETO.Flatbuffers.ForceRanges>().Value.UnPack() : null; break;
      case TelegramData.recipeline: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.RecipeLine>().HasValue ? this.Data_<PELRETO.Flatbuffers.RecipeLine>().Value.UnPack() : null; break;
      case TelegramData.protocol: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.Protocol>().HasValue ? this.Data_<PELRETO.Flatbuffers.Protocol>().Value.UnPack() : null; break;
      case TelegramData.tempsetup: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.TempSetup>().HasValue ? this.Data_<PELRETO.Flatbuffers.TempSetup>().Value.UnPack() : null; break;
      case TelegramData.heat: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.HeatTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.HeatTelegram>().Value.UnPack() : null; break;
      case TelegramData.valve_timer: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.ValveTimerTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.ValveTimerTelegram>().Value.UnPack() : null; break;
      case TelegramData.temp_offset: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.TempOffsetTelegram>().HasValue ? this.Data_<PELRETO.Flatbuffers.TempOffsetTelegram>().Value.UnPack() : null; break;
      case TelegramData.recipe_on: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.RecipeOnOff>().HasValue ? this.Data_<PELRETO.Flatbuffers.RecipeOnOff>().Value.UnPack() : null; break;
      case TelegramData.force_values_channels: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.ForceValueChannels>().HasValue ? this.Data_<PELRETO.Flatbuffers.ForceValueChannels>().Value.UnPack() : null; break;
      case TelegramData.device_info: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.DeviceInfo>().HasValue ? this.Data_<PELRETO.Flatbuffers.DeviceInfo>().Value.UnPack() : null; break;
      case TelegramData.channel_values: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.ChannelValuesUpdate>().HasValue ? this.Data_<PELRETO.Flatbuffers.ChannelValuesUpdate>().Value.UnPack() : null; break;
      case TelegramData.marker: _o.Data_.Value = this.Data_<PELRETO.Flatbuffers.Marker>().HasValue ? this.Data_<PELRETO.Flatbuffers.Marker>().Value.UnPack() : null; break;
      // NONE and any tag value not listed land here, leaving the union's Value unassigned while
      // its Type still holds the tag.
      default: break;
    }
  }
  public static Offset<PELRETO.Flatbuffers.Data> Pack(FlatBufferBuilder builder, DataT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.Data>);
    var _data_type = _o.Data_ == null ? TelegramData.NONE : _o.Data_.Type;
    // The payload is packed before CreateData opens the table, since the builder cannot nest an
    // object inside an open table; a null Data_ becomes tag NONE with offset 0, so neither field
    // is written.
    var _data = _o.Data_ == null ? 0 : TelegramDataUnion.Pack(builder, _o.Data_);
    return CreateData(
      builder,
      _o.Type,
      _o.Time,
      _o.MessageTime,
      _o.Deviceid,
      _o.Cmd,
      _data_type,
      _data);
  }
}

public class DataT
{
  public DataType Type { get; set; }
  public ulong Time { get; set; }
  public ulong MessageTime { get; set; }
  public ulong Deviceid { get; set; }
  public ushort Cmd { get; set; }
  public PELRETO.Flatbuffers.TelegramDataUnion Data_ { get; set; }

  /// <summary>
  /// These defaults match CreateData's parameter defaults, so packing a fresh DataT writes the same
  /// fields as CreateData called with only a builder.
  /// </summary>
  public DataT() {
    this.Type = DataType.Unknown;
    this.Time = 0;
    this.MessageTime = 0;
    this.Deviceid = 0;
    this.Cmd = 0;
    this.Data_ = null;
  }
}

static public class DataVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Each scalar check gives the vtable offset, the size and the alignment, and false marks every
    // field optional; VerifyUnion checks the payload at offset 16 against the tag at offset 14
    // through TelegramDataVerify.Verify.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*Type*/, 1 /*DataType*/, 1, false)
      && verifier.VerifyField(tablePos, 6 /*Time*/, 8 /*ulong*/, 8, false)
      && verifier.VerifyField(tablePos, 8 /*MessageTime*/, 8 /*ulong*/, 8, false)
      && verifier.VerifyField(tablePos, 10 /*Deviceid*/, 8 /*ulong*/, 8, false)
      && verifier.VerifyField(tablePos, 12 /*Cmd*/, 2 /*ushort*/, 2, false)
      && verifier.VerifyField(tablePos, 14 /*Data_Type*/, 1 /*byte*/, 1, false)
      && verifier.VerifyUnion(tablePos, 14 /*Data_Type*/, 16 /*Data_*/, TelegramDataVerify.Verify, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
