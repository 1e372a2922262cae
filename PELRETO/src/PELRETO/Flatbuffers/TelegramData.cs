/*
 * Packs and checks the telegram union inside a Data table. TelegramDataUnion pairs a TelegramData
 * tag with an object of the matching T class. Its Pack switches on that tag, passes the object to
 * that table type's own Pack, and returns the raw offset that the caller stores next to the tag.
 * TelegramDataVerify does the same dispatch on the tag byte read from a buffer and runs the
 * per-type verifier on the union's table position. The two switches must list the same tags: a tag
 * missing from a switch is packed as offset 0 or accepted unchecked.
 */
namespace PELRETO.Flatbuffers
{

using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

/// <summary>
/// The unpacked value of Data's union field: Type tells which telegram object Value holds.
/// </summary>
public class TelegramDataUnion {
  /// <summary>
  /// Selects the case in Pack. It must agree with the runtime class of Value, because nothing here
  /// derives one from the other.
  /// </summary>
  public TelegramData Type { get; set; }
  /// <summary>
  /// Holds the T-class object for the tag, for example a TempTelegramT when Type is temp.
  /// </summary>
  public object Value { get; set; }

  /// <summary>
  /// A fresh union is NONE with no value, and Pack writes that as offset 0.
  /// </summary>
  public TelegramDataUnion() {
    this.Type = TelegramData.NONE;
    this.Value = null;
  }

  /// <summary>
  /// Uses 'as', so a Value of another class, or null, gives null instead of throwing. Tags without
  /// a named accessor below, such as log or heat, are read through this method directly.
  /// </summary>
  public T As<T>() where T : class { return this.Value as T; }
  public PELRETO.Flatbuffers.ForceTelegramT Asforce() { return this.As<PELRETO.Flatbuffers.ForceTelegramT>(); }
  public PELRETO.Flatbuffers.TempTelegramT Astemp() { return this.As<PELRETO.Flatbuffers.TempTelegramT>(); }
  public PELRETO.Flatbuffers.ForceRangesT Asforceranges() { return this.As<PELRETO.Flatbuffers.ForceRangesT>(); }
  public PELRETO.Flatbuffers.ForceValueChannelsT Asforce_values_channels() { return this.As<PELRETO.Flatbuffers.ForceValueChannelsT>(); }
  public PELRETO.Flatbuffers.DeviceInfoT Asdevice_info() { return this.As<PELRETO.Flatbuffers.DeviceInfoT>(); }
  public PELRETO.Flatbuffers.ChannelValuesUpdateT Aschannel_values() { return this.As<PELRETO.Flatbuffers.ChannelValuesUpdateT>(); }
  public PELRETO.Flatbuffers.MarkerT Asmarker() { return this.As<PELRETO.Flatbuffers.MarkerT>(); }

  /// <summary>
  /// Writes the selected table into builder and returns its offset. Call it before the enclosing
  /// table is started, because the builder does not allow one table to be built inside another. If
  /// Value does not match Type, As returns null; for the tables in this document, Pack then returns
  /// the default offset, so 0 comes back just as it does for NONE.
  /// </summary>
  public static int Pack(Google.FlatBuffers.FlatBufferBuilder builder, TelegramDataUnion _o) {
    switch (_o.Type) {
      // NONE, and any tag outside the listed cases, writes nothing.
      default: return 0;
      case TelegramData.force: return PELRETO.Flatbuffers.ForceTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.ForceTelegramT>()).Value;
      case TelegramData.type: return PELRETO.Flatbuffers.TypeTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.TypeTelegramT>()).Value;
      case TelegramData.ph: return PELRETO.Flatbuffers.PhTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.PhTelegramT>()).Value;
      case TelegramData.temp: return PELRETO.Flatbuffers.TempTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.TempTelegramT>()).Value;
      case TelegramData.log: return PELRETO.Flatbuffers.LogTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.LogTelegramT>()).Value;
      case TelegramData.raa: return PELRETO.Flatbuffers.RaaValuesTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.RaaValuesTelegramT>()).Value;
      case TelegramData.forceranges: return PELRETO.Flatbuffers.ForceRanges.Pack(builder, _o.As<PELRETO.Flatbuffers.ForceRangesT>()).Value;
      case TelegramData.recipeline: return PELRETO.Flatbuffers.RecipeLine.Pack(builder, _o.As<PELRETO.Flatbuffers.RecipeLineT>()).Value;
      case TelegramData.protocol: return PELRETO.Flatbuffers.Protocol.Pack(builder, _o.As<PELRETO.Flatbuffers.ProtocolT>()).Value;
      case TelegramData.tempsetup: return PELRETO.Flatbuffers.TempSetup.Pack(builder, _o.As<PELRETO.Flatbuffers.TempSetupT>()).Value;
      case TelegramData.heat: return PELRETO.Flatbuffers.HeatTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.HeatTelegramT>()).Value;
      case TelegramData.valve_timer: return PELRETO.Flatbuffers.ValveTimerTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.ValveTimerTelegramT>()).Value;
      case TelegramData.temp_offset: return PELRETO.Flatbuffers.TempOffsetTelegram.Pack(builder, _o.As<PELRETO.Flatbuffers.TempOffsetTelegramT>()).Value;
      case TelegramData.recipe_on: return PELRETO.Flatbuffers.RecipeOnOff.Pack(builder, _o.As<PELRETO.Flatbuffers.RecipeOnOffT>()).Value;
      case TelegramData.force_values_channels: return PELRETO.Flatbuffers.ForceValueChannels.Pack(builder, _o.As<PELRETO.Flatbuffers.ForceValueChannelsT>()).Value;
      case TelegramData.device_info: return PELRETO.Flatbuffers.DeviceInfo.Pack(builder, _o.As<PELRETO.Flatbuffers.DeviceInfoT>()).Value;
      case TelegramData.channel_values: return PELRETO.Flatbuffers.ChannelValuesUpdate.Pack(builder, _o.As<PELRETO.Flatbuffers.ChannelValuesUpdateT>()).Value;
      case TelegramData.marker: return PELRETO.Flatbuffers.Marker.Pack(builder, _o.As<PELRETO.Flatbuffers.MarkerT>()).Value;
    }
  }
}

static public class TelegramDataVerify
{
  /// <summary>
  /// typeId is the raw tag byte and tablePos is the buffer position of the union's table. The
  /// method returns false only when the selected table verifier rejects that table.
  /// </summary>
  static public bool Verify(Google.FlatBuffers.Verifier verifier, byte typeId, uint tablePos)
  {
    bool result = true;
    // Casting the byte never fails, so a byte that matches no member falls through to default.
    switch((TelegramData)typeId)
    {
      case TelegramData.force:
        result = PELRETO.Flatbuffers.ForceTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.type:
        result = PELRETO.Flatbuffers.TypeTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.ph:
        result = PELRETO.Flatbuffers.PhTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.temp:
        result = PELRETO.Flatbuffers.TempTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.log:
        result = PELRETO.Flatbuffers.LogTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.raa:
        result = PELRETO.Flatbuffers.RaaValuesTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.forceranges:
        result = PELRETO.Flatbuffers.ForceRangesVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.recipeline:
        result = PELRETO.Flatbuffers.RecipeLineVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.protocol:
        result = PELRETO.Flatbuffers.ProtocolVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.tempsetup:
        result = PELRETO.Flatbuffers.TempSetupVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.heat:
        result = PELRETO.Flatbuffers.HeatTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.valve_timer:
        result = PELRETO.Flatbuffers.ValveTimerTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.temp_offset:
        result = PELRETO.Flatbuffers.TempOffsetTelegramVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.recipe_on:
        result = PELRETO.Flatbuffers.RecipeOnOffVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.force_values_channels:
        result = PELRETO.Flatbuffers.ForceValueChannelsVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.device_info:
        result = PELRETO.Flatbuffers.DeviceInfoVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.channel_values:
        result = PELRETO.Flatbuffers.ChannelValuesUpdateVerify.Verify(verifier, tablePos);
        break;
      case TelegramData.marker:
        result = PELRETO.Flatbuffers.MarkerVerify.Verify(verifier, tablePos);
        break;
      // NONE and unknown tags pass without any read of the buffer.
      default: result = true;
        break;
    }
    return result;
  }
}

}
