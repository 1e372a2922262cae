/*
 * Defines table types with no fields, each as a reader struct over a FlatBuffers Table, a T class
 * for the unpacked form, and a static verifier, all following one pattern. Building runs Start
 * then End, or Create, which does both, and yields an offset. Pack turns a T object into such a
 * table, and UnPack turns a table back into a T object. Because the tables carry no fields, UnPack
 * copies nothing, and Pack only chooses between writing an empty table and returning offset 0 for
 * null. Each verifier checks only that the table and its vtable lie inside the buffer.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

/// <summary>
/// A telegram the engine may send; the program reads none of its fields.
/// </summary>
public struct TypeTelegram : IFlatbufferObject
{
  /// <summary>
  /// Holds the table's position and the buffer it lies in. Every accessor reads through it, and a
  /// default instance has no buffer until __init runs.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  /// <summary>
  /// Only calls a FlatBuffers constant method. That call resolves solely against a runtime library
  /// that defines the method, so calling it early exposes a mismatched library.
  /// </summary>
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  /// <summary>
  /// Treats the buffer as holding this table at its root. The buffer's current Position must be
  /// where the root offset starts.
  /// </summary>
  public static TypeTelegram GetRootAsTypeTelegram(ByteBuffer _bb) { return GetRootAsTypeTelegram(_bb, new TypeTelegram()); }
  /// <summary>
  /// The int at Position is an offset relative to Position itself: with Position 8 and a stored
  /// value of 12, the table begins at 20. obj is a struct passed by value, so the caller's variable
  /// is left unchanged; only the returned value points at the table.
  /// </summary>
  public static TypeTelegram GetRootAsTypeTelegram(ByteBuffer _bb, TypeTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  /// <summary>
  /// Returns the updated copy. Callers must use it, because this is a struct and the receiver they
  /// hold is not changed.
  /// </summary>
  public TypeTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Writes a table with zero field slots. It must not be called while another table or vector is
  /// open in builder.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.TypeTelegram> CreateTypeTelegram(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return TypeTelegram.EndTypeTelegram(builder);
  }

  public static void StartTypeTelegram(FlatBufferBuilder builder) { builder.StartTable(0); }
  /// <summary>
  /// EndTable writes the vtable and returns the table's offset, counted from the end of the buffer.
  /// That offset stays valid as the builder grows toward the front.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.TypeTelegram> EndTypeTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.TypeTelegram>(o);
  }
  public TypeTelegramT UnPack() {
    var _o = new TypeTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  /// <summary>
  /// There is nothing to copy, so the T object is the same whichever buffer the table came from.
  /// </summary>
  public void UnPackTo(TypeTelegramT _o) {
  }
  /// <summary>
  /// A null object yields the default offset, whose Value is 0; TelegramDataUnion.Pack passes this
  /// on when Value is missing or of another class. Any non-null object gives a new empty table.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.TypeTelegram> Pack(FlatBufferBuilder builder, TypeTelegramT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.TypeTelegram>);
    return CreateTypeTelegram(
      builder);
  }
}

/// <summary>
/// Carries no data. Its class is what TelegramDataUnion.Pack looks for through As when the tag is
/// type.
/// </summary>
public class TypeTelegramT
{
  public TypeTelegramT() {
  }
}

static public class TypeTelegramVerify
{
  /// <summary>
  /// VerifyTableStart checks that tablePos and the table's vtable lie inside the buffer and are
  /// aligned, and it raises the verifier's depth and table counts. VerifyTableEnd lowers the depth
  /// again. The &amp;&amp; runs the end step only when the start step passed, which keeps the depth
  /// balanced.
  /// </summary>
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table that the union's ph tag selects. Every accessor here deals with position and
/// buffer only.
/// </summary>
public struct PhTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static PhTelegram GetRootAsPhTelegram(ByteBuffer _bb) { return GetRootAsPhTelegram(_bb, new PhTelegram()); }
  /// <summary>
  /// Passing obj lets a caller supply an existing value. Because the struct is copied, the result
  /// must still be taken from the return value.
  /// </summary>
  public static PhTelegram GetRootAsPhTelegram(ByteBuffer _bb, PhTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public PhTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.PhTelegram> CreatePhTelegram(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return PhTelegram.EndPhTelegram(builder);
  }

  /// <summary>
  /// Start and End must be paired with no other table started between them. CreatePhTelegram does
  /// both in one call.
  /// </summary>
  public static void StartPhTelegram(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.PhTelegram> EndPhTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.PhTelegram>(o);
  }
  public PhTelegramT UnPack() {
    var _o = new PhTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(PhTelegramT _o) {
  }
  /// <summary>
  /// Returns before touching builder when _o is null, so nothing is written for a missing object.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.PhTelegram> Pack(FlatBufferBuilder builder, PhTelegramT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.PhTelegram>);
    return CreatePhTelegram(
      builder);
  }
}

public class PhTelegramT
{
  public PhTelegramT() {
  }
}

static public class PhTelegramVerify
{
  /// <summary>
  /// Accepts any table at tablePos that passes the bounds checks, since there are no fields to
  /// check.
  /// </summary>
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the log tag. Pack and UnPack round-trip only the fact that a
/// table exists.
/// </summary>
public struct LogTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static LogTelegram GetRootAsLogTelegram(ByteBuffer _bb) { return GetRootAsLogTelegram(_bb, new LogTelegram()); }
  public static LogTelegram GetRootAsLogTelegram(ByteBuffer _bb, LogTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public LogTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.LogTelegram> CreateLogTelegram(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return LogTelegram.EndLogTelegram(builder);
  }

  public static void StartLogTelegram(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.LogTelegram> EndLogTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.LogTelegram>(o);
  }
  /// <summary>
  /// Always returns a new object, even for a default struct, because UnPackTo reads nothing from
  /// the buffer.
  /// </summary>
  public LogTelegramT UnPack() {
    var _o = new LogTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(LogTelegramT _o) {
  }
  /// <summary>
  /// builder is used only when _o is not null.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.LogTelegram> Pack(FlatBufferBuilder builder, LogTelegramT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.LogTelegram>);
    return CreateLogTelegram(
      builder);
  }
}

public class LogTelegramT
{
  public LogTelegramT() {
  }
}

static public class LogTelegramVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// Has no field slots, and its T class has no properties, so a packed RaaValuesTelegram consists
/// only of its vtable reference.
/// </summary>
public struct RaaValuesTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static RaaValuesTelegram GetRootAsRaaValuesTelegram(ByteBuffer _bb) { return GetRootAsRaaValuesTelegram(_bb, new RaaValuesTelegram()); }
  public static RaaValuesTelegram GetRootAsRaaValuesTelegram(ByteBuffer _bb, RaaValuesTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public RaaValuesTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// EndTable may reuse an identical vtable the builder has already written, so several empty
  /// tables can share one.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.RaaValuesTelegram> CreateRaaValuesTelegram(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return RaaValuesTelegram.EndRaaValuesTelegram(builder);
  }

  public static void StartRaaValuesTelegram(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.RaaValuesTelegram> EndRaaValuesTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.RaaValuesTelegram>(o);
  }
  public RaaValuesTelegramT UnPack() {
    var _o = new RaaValuesTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  /// <summary>
  /// Leaves _o untouched, so an object passed in keeps whatever state it had.
  /// </summary>
  public void UnPackTo(RaaValuesTelegramT _o) {
  }
  public static Offset<PELRETO.Flatbuffers.RaaValuesTelegram> Pack(FlatBufferBuilder builder, RaaValuesTelegramT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.RaaValuesTelegram>);
    return CreateRaaValuesTelegram(
      builder);
  }
}

public class RaaValuesTelegramT
{
  public RaaValuesTelegramT() {
  }
}

static public class RaaValuesTelegramVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the recipeline tag.
/// </summary>
public struct RecipeLine : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static RecipeLine GetRootAsRecipeLine(ByteBuffer _bb) { return GetRootAsRecipeLine(_bb, new RecipeLine()); }
  public static RecipeLine GetRootAsRecipeLine(ByteBuffer _bb, RecipeLine obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public RecipeLine __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.RecipeLine> CreateRecipeLine(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return RecipeLine.EndRecipeLine(builder);
  }

  /// <summary>
  /// For building by hand, call StartRecipeLine and then EndRecipeLine, with no other table opened
  /// in between.
  /// </summary>
  public static void StartRecipeLine(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.RecipeLine> EndRecipeLine(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.RecipeLine>(o);
  }
  public RecipeLineT UnPack() {
    var _o = new RecipeLineT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(RecipeLineT _o) {
  }
  public static Offset<PELRETO.Flatbuffers.RecipeLine> Pack(FlatBufferBuilder builder, RecipeLineT _o) {
    // A null object leaves the builder unchanged, and the union then stores offset 0 for the
    // recipeline tag.
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.RecipeLine>);
    return CreateRecipeLine(
      builder);
  }
}

public class RecipeLineT
{
  public RecipeLineT() {
  }
}

static public class RecipeLineVerify
{
  /// <summary>
  /// Returns false as soon as VerifyTableStart fails, for instance when tablePos lies past the
  /// buffer's end.
  /// </summary>
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the protocol tag.
/// </summary>
public struct Protocol : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Protocol GetRootAsProtocol(ByteBuffer _bb) { return GetRootAsProtocol(_bb, new Protocol()); }
  public static Protocol GetRootAsProtocol(ByteBuffer _bb, Protocol obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Protocol __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Equivalent to StartProtocol followed by EndProtocol.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.Protocol> CreateProtocol(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return Protocol.EndProtocol(builder);
  }

  public static void StartProtocol(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.Protocol> EndProtocol(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.Protocol>(o);
  }
  public ProtocolT UnPack() {
    var _o = new ProtocolT();
    this.UnPackTo(_o);
    return _o;
  }
  /// <summary>
  /// An empty body, so unpacking never fails on this table's contents.
  /// </summary>
  public void UnPackTo(ProtocolT _o) {
  }
  public static Offset<PELRETO.Flatbuffers.Protocol> Pack(FlatBufferBuilder builder, ProtocolT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.Protocol>);
    return CreateProtocol(
      builder);
  }
}

/// <summary>
/// Has no properties, so any two instances pack to identical bytes.
/// </summary>
public class ProtocolT
{
  public ProtocolT() {
  }
}

static public class ProtocolVerify
{
  /// <summary>
  /// Performs no field checks, because the table declares no fields.
  /// </summary>
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the tempsetup tag. It is unrelated in layout to TempTelegram,
/// which carries sample vectors.
/// </summary>
public struct TempSetup : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static TempSetup GetRootAsTempSetup(ByteBuffer _bb) { return GetRootAsTempSetup(_bb, new TempSetup()); }
  public static TempSetup GetRootAsTempSetup(ByteBuffer _bb, TempSetup obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public TempSetup __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.TempSetup> CreateTempSetup(FlatBufferBuilder builder) {
    builder.StartTable(0);
    // Ending immediately after StartTable(0) gives the smallest possible table.
    return TempSetup.EndTempSetup(builder);
  }

  public static void StartTempSetup(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.TempSetup> EndTempSetup(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.TempSetup>(o);
  }
  public TempSetupT UnPack() {
    var _o = new TempSetupT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(TempSetupT _o) {
  }
  /// <summary>
  /// Writes an empty table for every non-null object.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.TempSetup> Pack(FlatBufferBuilder builder, TempSetupT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.TempSetup>);
    return CreateTempSetup(
      builder);
  }
}

public class TempSetupT
{
  public TempSetupT() {
  }
}

static public class TempSetupVerify
{
  /// <summary>
  /// Requires the same structural checks as every other empty table.
  /// </summary>
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the heat tag. The union has no named accessor for it, so read it
/// with As&lt;HeatTelegramT&gt;.
/// </summary>
public struct HeatTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static HeatTelegram GetRootAsHeatTelegram(ByteBuffer _bb) { return GetRootAsHeatTelegram(_bb, new HeatTelegram()); }
  public static HeatTelegram GetRootAsHeatTelegram(ByteBuffer _bb, HeatTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public HeatTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.HeatTelegram> CreateHeatTelegram(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return HeatTelegram.EndHeatTelegram(builder);
  }

  public static void StartHeatTelegram(FlatBufferBuilder builder) { builder.StartTable(0); }
  /// <summary>
  /// The returned offset is what the Data table stores beside the heat tag.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.HeatTelegram> EndHeatTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.HeatTelegram>(o);
  }
  public HeatTelegramT UnPack() {
    var _o = new HeatTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(HeatTelegramT _o) {
  }
  /// <summary>
  /// Returns a zero offset for null, which the union writes as if nothing were there.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.HeatTelegram> Pack(FlatBufferBuilder builder, HeatTelegramT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.HeatTelegram>);
    return CreateHeatTelegram(
      builder);
  }
}

public class HeatTelegramT
{
  public HeatTelegramT() {
  }
}

static public class HeatTelegramVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the valve_timer tag.
/// </summary>
public struct ValveTimerTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ValveTimerTelegram GetRootAsValveTimerTelegram(ByteBuffer _bb) { return GetRootAsValveTimerTelegram(_bb, new ValveTimerTelegram()); }
  /// <summary>
  /// Works on any buffer whose Position starts at a root offset, not only on buffers built by this
  /// code.
  /// </summary>
  public static ValveTimerTelegram GetRootAsValveTimerTelegram(ByteBuffer _bb, ValveTimerTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ValveTimerTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.ValveTimerTelegram> CreateValveTimerTelegram(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return ValveTimerTelegram.EndValveTimerTelegram(builder);
  }

  public static void StartValveTimerTelegram(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.ValveTimerTelegram> EndValveTimerTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.ValveTimerTelegram>(o);
  }
  public ValveTimerTelegramT UnPack() {
    var _o = new ValveTimerTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(ValveTimerTelegramT _o) {
  }
  public static Offset<PELRETO.Flatbuffers.ValveTimerTelegram> Pack(FlatBufferBuilder builder, ValveTimerTelegramT _o) {
    // Nothing is packed for a missing object.
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.ValveTimerTelegram>);
    return CreateValveTimerTelegram(
      builder);
  }
}

public class ValveTimerTelegramT
{
  public ValveTimerTelegramT() {
  }
}

static public class ValveTimerTelegramVerify
{
  /// <summary>
  /// Passes for any in-bounds, aligned table.
  /// </summary>
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the temp_offset tag.
/// </summary>
public struct TempOffsetTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static TempOffsetTelegram GetRootAsTempOffsetTelegram(ByteBuffer _bb) { return GetRootAsTempOffsetTelegram(_bb, new TempOffsetTelegram()); }
  public static TempOffsetTelegram GetRootAsTempOffsetTelegram(ByteBuffer _bb, TempOffsetTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public TempOffsetTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.TempOffsetTelegram> CreateTempOffsetTelegram(FlatBufferBuilder builder) {
    builder.StartTable(0);
    // Writes no slots, so a reader sees every field offset as 0.
    return TempOffsetTelegram.EndTempOffsetTelegram(builder);
  }

  public static void StartTempOffsetTelegram(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.TempOffsetTelegram> EndTempOffsetTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.TempOffsetTelegram>(o);
  }
  public TempOffsetTelegramT UnPack() {
    var _o = new TempOffsetTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(TempOffsetTelegramT _o) {
  }
  public static Offset<PELRETO.Flatbuffers.TempOffsetTelegram> Pack(FlatBufferBuilder builder, TempOffsetTelegramT _o) {
    // Null input gives offset 0.
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.TempOffsetTelegram>);
    return CreateTempOffsetTelegram(
      builder);
  }
}

public class TempOffsetTelegramT
{
  public TempOffsetTelegramT() {
  }
}

static public class TempOffsetTelegramVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// A field-less table selected by the recipe_on tag. Reach it through As&lt;RecipeOnOffT&gt;, since
/// no named accessor exists.
/// </summary>
public struct RecipeOnOff : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static RecipeOnOff GetRootAsRecipeOnOff(ByteBuffer _bb) { return GetRootAsRecipeOnOff(_bb, new RecipeOnOff()); }
  public static RecipeOnOff GetRootAsRecipeOnOff(ByteBuffer _bb, RecipeOnOff obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public RecipeOnOff __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.RecipeOnOff> CreateRecipeOnOff(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return RecipeOnOff.EndRecipeOnOff(builder);
  }

  public static void StartRecipeOnOff(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.RecipeOnOff> EndRecipeOnOff(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.RecipeOnOff>(o);
  }
  /// <summary>
  /// Returns a new, empty RecipeOnOffT.
  /// </summary>
  public RecipeOnOffT UnPack() {
    var _o = new RecipeOnOffT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(RecipeOnOffT _o) {
  }
  public static Offset<PELRETO.Flatbuffers.RecipeOnOff> Pack(FlatBufferBuilder builder, RecipeOnOffT _o) {
    // Null input gives offset 0.
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.RecipeOnOff>);
    return CreateRecipeOnOff(
      builder);
  }
}

public class RecipeOnOffT
{
  public RecipeOnOffT() {
  }
}

static public class RecipeOnOffVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Checks bounds only.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
