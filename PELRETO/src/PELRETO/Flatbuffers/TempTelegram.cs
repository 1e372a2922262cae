/*
 * Stores lists of double samples. DoubleValues is a table with one vector of doubles, and
 * TempTelegram holds two vectors of such tables, Temp and Probe. The accessors return 0, null or
 * length 0 when a field is absent. UnPack copies everything into lists, and Pack writes it back
 * from the bottom up: each double vector, then each DoubleValues table, then the vectors of table
 * offsets, then the TempTelegram table itself. The verifiers walk the same shape and check every
 * nested table.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

/// <summary>
/// A list of samples.
/// </summary>
public struct DoubleValues : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static DoubleValues GetRootAsDoubleValues(ByteBuffer _bb) { return GetRootAsDoubleValues(_bb, new DoubleValues()); }
  public static DoubleValues GetRootAsDoubleValues(ByteBuffer _bb, DoubleValues obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public DoubleValues __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Reads the j-th double at the vector's start plus j*8. j must be below ValuesLength, and an
  /// absent field returns 0 for any j.
  /// </summary>
  public double Values(int j) { int o = __p.__offset(4); return o != 0 ? __p.bb.GetDouble(__p.__vector(o) + j * 8) : (double)0; }
  /// <summary>
  /// Slot 4 is the first field's vtable entry. An offset of 0 means the field was not written.
  /// </summary>
  public int ValuesLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// Returns null when the field is absent, and otherwise the doubles as an array.
  /// </summary>
  public double[] GetValuesArray() { return __p.__vector_as_array<double>(4); }

  /// <summary>
  /// valuesOffset must come from a vector finished before this call, because no vector can be
  /// written once the table is open. Its default of 0 leaves the field out.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.DoubleValues> CreateDoubleValues(FlatBufferBuilder builder,
      VectorOffset valuesOffset = default(VectorOffset)) {
    builder.StartTable(1);
    DoubleValues.AddValues(builder, valuesOffset);
    return DoubleValues.EndDoubleValues(builder);
  }

  public static void StartDoubleValues(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddValues(FlatBufferBuilder builder, VectorOffset valuesOffset) { builder.AddOffset(0, valuesOffset.Value, 0); }
  /// <summary>
  /// Elements go in from last to first because the builder fills its buffer from the back, so index
  /// 0 reads back first. For {1.5, 2.5}, 2.5 is written and then 1.5, and Values(0) returns 1.5.
  /// </summary>
  public static VectorOffset CreateValuesVector(FlatBufferBuilder builder, double[] data) { builder.StartVector(8, data.Length, 8); for (int i = data.Length - 1; i >= 0; i--) builder.AddDouble(data[i]); return builder.EndVector(); }
  /// <summary>
  /// After this call, add numElems doubles in reverse order, then call builder.EndVector.
  /// </summary>
  public static void StartValuesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(8, numElems, 8); }
  public static Offset<PELRETO.Flatbuffers.DoubleValues> EndDoubleValues(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.DoubleValues>(o);
  }
  public DoubleValuesT UnPack() {
    var _o = new DoubleValuesT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(DoubleValuesT _o) {
    // A new list is made every time, so a table without Values unpacks to an empty list, not null.
    _o.Values = new List<double>();
    for (var _j = 0; _j < this.ValuesLength; ++_j) {_o.Values.Add(this.Values(_j));}
  }
  public static Offset<PELRETO.Flatbuffers.DoubleValues> Pack(FlatBufferBuilder builder, DoubleValuesT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.DoubleValues>);
    var _values = default(VectorOffset);
    // A null list omits the field, while an empty list writes a vector of length 0. Both unpack to
    // an empty list.
    if (_o.Values != null) {
      var __values = _o.Values.ToArray();
      _values = CreateValuesVector(builder, __values);
    }
    return CreateDoubleValues(
      builder,
      _values);
  }
}

public class DoubleValuesT
{
  /// <summary>
  /// Null by default, which Pack writes as an absent field.
  /// </summary>
  public List<double> Values { get; set; }

  public DoubleValuesT() {
    this.Values = null;
  }
}

static public class DoubleValuesVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // If a Values vector is present, checks that it lies inside the buffer with 8-byte elements.
    // false marks the field as optional.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyVectorOfData(tablePos, 4 /*Values*/, 8 /*double*/, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}


/// <summary>
/// Temperature samples: an entry per temperature channel and per probe.
/// </summary>
public struct TempTelegram : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static TempTelegram GetRootAsTempTelegram(ByteBuffer _bb) { return GetRootAsTempTelegram(_bb, new TempTelegram()); }
  public static TempTelegram GetRootAsTempTelegram(ByteBuffer _bb, TempTelegram obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public TempTelegram __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Follows the j-th 4-byte offset in the Temp vector to its DoubleValues table. It returns null
  /// only when Temp is absent, and j must be below TempLength.
  /// </summary>
  public PELRETO.Flatbuffers.DoubleValues? Temp(int j) { int o = __p.__offset(4); return o != 0 ? (PELRETO.Flatbuffers.DoubleValues?)(new PELRETO.Flatbuffers.DoubleValues()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int TempLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// Same as Temp, but for the second field slot, 6.
  /// </summary>
  public PELRETO.Flatbuffers.DoubleValues? Probe(int j) { int o = __p.__offset(6); return o != 0 ? (PELRETO.Flatbuffers.DoubleValues?)(new PELRETO.Flatbuffers.DoubleValues()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int ProbeLength { get { int o = __p.__offset(6); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<PELRETO.Flatbuffers.TempTelegram> CreateTempTelegram(FlatBufferBuilder builder,
      VectorOffset tempOffset = default(VectorOffset),
      VectorOffset probeOffset = default(VectorOffset)) {
    builder.StartTable(2);
    TempTelegram.AddTemp(builder, tempOffset);
    TempTelegram.AddProbe(builder, probeOffset);
    return TempTelegram.EndTempTelegram(builder);
  }

  public static void StartTempTelegram(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddTemp(FlatBufferBuilder builder, VectorOffset tempOffset) { builder.AddOffset(0, tempOffset.Value, 0); }
  /// <summary>
  /// Stores 4-byte offsets to DoubleValues tables that were written earlier, in reverse order for
  /// the same reason as CreateValuesVector.
  /// </summary>
  public static VectorOffset CreateTempVector(FlatBufferBuilder builder, Offset<PELRETO.Flatbuffers.DoubleValues>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartTempVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddProbe(FlatBufferBuilder builder, VectorOffset probeOffset) { builder.AddOffset(1, probeOffset.Value, 0); }
  public static VectorOffset CreateProbeVector(FlatBufferBuilder builder, Offset<PELRETO.Flatbuffers.DoubleValues>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartProbeVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<PELRETO.Flatbuffers.TempTelegram> EndTempTelegram(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.TempTelegram>(o);
  }
  public TempTelegramT UnPack() {
    var _o = new TempTelegramT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(TempTelegramT _o) {
    _o.Temp = new List<PELRETO.Flatbuffers.DoubleValuesT>();
    // Each element becomes its own DoubleValuesT and order is kept. An absent Temp gives an empty
    // list.
    for (var _j = 0; _j < this.TempLength; ++_j) {_o.Temp.Add(this.Temp(_j).HasValue ? this.Temp(_j).Value.UnPack() : null);}
    _o.Probe = new List<PELRETO.Flatbuffers.DoubleValuesT>();
    for (var _j = 0; _j < this.ProbeLength; ++_j) {_o.Probe.Add(this.Probe(_j).HasValue ? this.Probe(_j).Value.UnPack() : null);}
  }
  /// <summary>
  /// Every DoubleValues table of Temp is packed and then its offset vector, then the same for
  /// Probe, and only then is the TempTelegram table opened. The builder cannot start a table or
  /// vector while another is open.
  /// </summary>
  public static Offset<PELRETO.Flatbuffers.TempTelegram> Pack(FlatBufferBuilder builder, TempTelegramT _o) {
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.TempTelegram>);
    var _temp = default(VectorOffset);
    if (_o.Temp != null) {
      var __temp = new Offset<PELRETO.Flatbuffers.DoubleValues>[_o.Temp.Count];
      for (var _j = 0; _j < __temp.Length; ++_j) { __temp[_j] = PELRETO.Flatbuffers.DoubleValues.Pack(builder, _o.Temp[_j]); }
      _temp = CreateTempVector(builder, __temp);
    }
    var _probe = default(VectorOffset);
    if (_o.Probe != null) {
      var __probe = new Offset<PELRETO.Flatbuffers.DoubleValues>[_o.Probe.Count];
      for (var _j = 0; _j < __probe.Length; ++_j) { __probe[_j] = PELRETO.Flatbuffers.DoubleValues.Pack(builder, _o.Probe[_j]); }
      _probe = CreateProbeVector(builder, __probe);
    }
    return CreateTempTelegram(
      builder,
      _temp,
      _probe);
  }
}

public class TempTelegramT
{
  /// <summary>
  /// Both lists are null by default, and Pack omits the field of a null list.
  /// </summary>
  public List<PELRETO.Flatbuffers.DoubleValuesT> Temp { get; set; }
  public List<PELRETO.Flatbuffers.DoubleValuesT> Probe { get; set; }

  public TempTelegramT() {
    this.Temp = null;
    this.Probe = null;
  }
}

static public class TempTelegramVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Checks every DoubleValues table reachable from Temp and Probe with DoubleValuesVerify.
    // Either field may be absent.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyVectorOfTables(tablePos, 4 /*Temp*/, PELRETO.Flatbuffers.DoubleValuesVerify.Verify, false)
      && verifier.VerifyVectorOfTables(tablePos, 6 /*Probe*/, PELRETO.Flatbuffers.DoubleValuesVerify.Verify, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
