/*
 * Reads and writes a FlatBuffers table that has no fields, along with an empty object form and a
 * verifier. Building opens and closes a zero-slot table, so every ForceRanges carries no data,
 * unpacking copies nothing, and verifying checks only the table's bounds.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

/// <summary>
/// The force ranges a device reports; the program stores and passes them on.
/// </summary>
public struct ForceRanges : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ForceRanges GetRootAsForceRanges(ByteBuffer _bb) { return GetRootAsForceRanges(_bb, new ForceRanges()); }
  /// <summary>
  /// Same root lookup as the other tables: the 32-bit offset at the buffer's Position, plus that
  /// Position.
  /// </summary>
  public static ForceRanges GetRootAsForceRanges(ByteBuffer _bb, ForceRanges obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ForceRanges __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static Offset<PELRETO.Flatbuffers.ForceRanges> CreateForceRanges(FlatBufferBuilder builder) {
    builder.StartTable(0);
    return ForceRanges.EndForceRanges(builder);
  }

  public static void StartForceRanges(FlatBufferBuilder builder) { builder.StartTable(0); }
  public static Offset<PELRETO.Flatbuffers.ForceRanges> EndForceRanges(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<PELRETO.Flatbuffers.ForceRanges>(o);
  }
  public ForceRangesT UnPack() {
    var _o = new ForceRangesT();
    this.UnPackTo(_o);
    return _o;
  }
  public void UnPackTo(ForceRangesT _o) {
  }
  public static Offset<PELRETO.Flatbuffers.ForceRanges> Pack(FlatBufferBuilder builder, ForceRangesT _o) {
    // A null object gives the default offset; any other object builds the same empty table.
    if (_o == null) return default(Offset<PELRETO.Flatbuffers.ForceRanges>);
    return CreateForceRanges(
      builder);
  }
}

public class ForceRangesT
{
  public ForceRangesT() {
  }
}

static public class ForceRangesVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Only the table's start and end are checked, because no field can be present.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
