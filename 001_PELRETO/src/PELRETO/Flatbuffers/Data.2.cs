using FlatBuffers = Google.FlatBuffers;

namespace PELRETO.Flatbuffers
{
public class DataT
{
  public DataType Type { get; set; }
  public ulong Time { get; set; }
  public ulong MessageTime { get; set; }
  public ulong Deviceid { get; set; }
  public ushort Cmd { get; set; }
  public TelegramDataUnion Data_ { get; set; }

  /// <summary>
  /// Defaults mirror an empty table: Unknown type, zeros and no payload.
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
  static public bool Verify(FlatBuffers.Verifier verifier, uint tablePos)
  {
    // Offsets are vtable slots. The type byte at 14 is checked before the union at 16 that depends
    // on it. Every field is optional, so absent fields pass.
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
