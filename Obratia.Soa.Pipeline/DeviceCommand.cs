using System.Linq;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines a device command.
  /// </summary>
  public class DeviceCommand : DeviceMessage
  {
    /// <summary>
    /// Defines a delegate to invoke when the command has been acknowledged.
    /// </summary>
    private DeviceMessageReceived callback;

    /// <summary>
    /// Stop the deck.
    /// </summary>
    public static DeviceCommand Stop = new DeviceCommand(new byte[] { 32, 0 });

    /// <summary>
    /// Play the deck at normal playback speed.
    /// </summary>
    public static DeviceCommand Play = new DeviceCommand(new byte[] { 32, 1 });

    /// <summary>
    /// Record to the deck.
    /// </summary>
    public static DeviceCommand Record = new DeviceCommand(new byte[] { 32, 2 });

    /// <summary>
    /// Eject the tape from the deck.
    /// </summary>
    public static DeviceCommand Eject = new DeviceCommand(new byte[] { 32, 15 });

    /// <summary>
    /// Move the tape in the deck forward at preset speed.
    /// </summary>
    public static DeviceCommand FastForward = new DeviceCommand(new byte[] { 32, 16 });

    /// <summary>
    /// Move the tape in the deck backward at preset speed.
    /// </summary>
    public static DeviceCommand Rewind = new DeviceCommand(new byte[] { 32, 32 });

    /// <summary>
    /// Shuttle rewind the tape at a speed less than 1x.
    /// </summary>
    public static DeviceCommand Preview = new DeviceCommand(new byte[] { 32, 64 });

    /// <summary>
    /// Play the tape in the deck backward at normal playback speed.
    /// </summary>
    public static DeviceCommand Review = new DeviceCommand(new byte[] { 32, 65 });

    /// <summary>
    /// Activate the edit preset at the record in edit preset time.
    /// </summary>
    public static DeviceCommand AutoEdit = new DeviceCommand(new byte[] { 32, 66 });

    /// <summary>
    /// Turn auto mode On.
    /// </summary>
    public static DeviceCommand AutoModeOn = new DeviceCommand(new byte[] { 64, 65 });

    /// <summary>
    /// Turn auto mode Off.
    /// </summary>
    public static DeviceCommand AutoModeOff = new DeviceCommand(new byte[] { 64, 64 });

    /// <summary>
    /// FORward and REWind at a speed directly referenced.
    /// </summary>
    /// <param name="message">Partial message.</param>
    /// <param name="speed">Absolute playback speed.</param>
    /// <returns>The created command.</returns>
    protected static DeviceCommand SpeedCommand(byte[] message, short speed)
    {
      // The speed goes out big-endian in bytes 2 and 3; a speed of 0x0140 gives 0x01 then 0x40.
      // The array must already hold at least four bytes.
      message[2] = (byte) (speed >> 8);
      message[3] = (byte) speed;
      return new DeviceCommand(message);
    }

    /// <summary>
    /// Set a deck timecode.
    /// </summary>
    /// <param name="message">Partial message.</param>
    /// <param name="time">Time to set.</param>
    /// <returns>The created command.</returns>
    protected static DeviceCommand TimeCodeCommand(byte[] message, TimeCode time)
    {
      // Decks count frames at up to 30 per second, so rates of 40 and above send half the frame
      // number; frame 49 at 50 fps goes out as 24.
      byte frames = time.Frames;
      if(time.FrameRate >= 40)
        frames = (byte) (frames / 2);
      // The fields go out frames first and hours last, each converted with BinaryToDecimal, into
      // bytes 2 to 5 of a six-byte message.
      message[2] = TimeCode.BinaryToDecimal(frames);
      message[3] = TimeCode.BinaryToDecimal(time.Seconds);
      message[4] = TimeCode.BinaryToDecimal(time.Minutes);
      message[5] = TimeCode.BinaryToDecimal(time.Hours);
      return new DeviceCommand(message);
    }

    /// <summary>
    /// Jog FORward at a speed directly referenced.
    /// </summary>
    public static DeviceCommand Jog(short speed)
    {
      // The first two bytes select the command; SpeedCommand fills the two zero bytes with the
      // speed.
      byte[] message = new byte[4]
      {
        0x22, 0x11, 0x00, 0x00
      };
      return SpeedCommand(message, speed);
    }

    /// <summary>
    /// Jog REWind at a speed directly referenced.
    /// </summary>
    public static DeviceCommand JogRev(short speed)
    {
      byte[] message = new byte[4]
      {
        0x22, 0x21, 0x00, 0x00
      };
      return SpeedCommand(message, speed);
    }

    /// <summary>
    /// FORward at a speed relative to the current tape speed.
    /// </summary>
    /// <param name="speed">Final playback speed.</param>
    /// <returns>The created command.</returns>
    public static DeviceMessage Variable(short speed)
    {
      byte[] message = new byte[4]
      {
        0x22, 0x12, 0x00, 0x00
      };
      return SpeedCommand(message, speed);
    }

    /// <summary>
    /// REWind at a speed relative to the current tape speed.
    /// </summary>
    public static DeviceMessage VariableRev(short speed)
    {
      byte[] message = new byte[4]
      {
        0x22, 0x22, 0x00, 0x00
      };
      return SpeedCommand(message, speed);
    }

    /// <summary>
    /// FORward ShuTTLe at a speed directly referenced [Shuttle]).
    /// </summary>
    /// <param name="speed">Final playback speed.</param>
    public static DeviceCommand Shuttle(short speed)
    {
      byte[] message = new byte[4]
      {
        0x22, 0x13, 0x00, 0x00
      };
      return SpeedCommand(message, speed);
    }

    /// <summary>
    /// REWind ShuTTLe at a speed directly referenced [ShuttleRev]).
    /// </summary>
    public static DeviceCommand ShuttleRev(short speed)
    {
      byte[] message = new byte[4]
      {
        0x22, 0x23, 0x00, 0x00
      };
      return SpeedCommand(message, speed);
    }

    /// <summary>
    /// Set a deck timecode.
    /// </summary>
    /// <remarks>Some VTRs may not support this command.</remarks>
    public static DeviceCommand CueUpWithData(TimeCode time)
    {
      // The four zero bytes are filled with frames, seconds, minutes and hours by TimeCodeCommand.
      byte[] message = new byte[6]
      {
        0x24, 0x31, 0x00, 0x00, 0x00, 0x00
      };
      return TimeCodeCommand(message, time);
    }

    /// <summary>
    /// Turn on edit preset mode.
    /// </summary>
    /// <remarks>Some VTRs may not support this command.</remarks>
    public static DeviceCommand EditPreset(EditMode edit)
    {
      byte[] message = new byte[3]
      {
        0x41, 0x30, 0x00
      };
      // The edit mode is sent as its enum value truncated to one byte.
      message[2] = (byte) edit;
      return new DeviceCommand(message);
    }

    /// <summary>
    /// Turn on edit preset mode with extended mode setup.
    /// </summary>
    /// <remarks>Some VTRs may not support this command.</remarks>
    public static DeviceCommand EditPresetExtended(EditMode edit, EditFlags flags)
    {
      byte[] message = new byte[4]
      {
        0x42, (byte) 0x30, 0x00, 0x00
      };
      message[2] = (byte) edit;
      // The flags are sent as their enum value truncated to one byte, so only the low eight bits
      // reach the deck.
      message[3] = (byte) flags;
      return new DeviceCommand(message);
    }

    /// <summary>
    /// Set the record-in edit preset time.
    /// </summary>
    /// <remarks>Some VTRs may not support this command.</remarks>
    public static DeviceCommand InPreset(TimeCode time)
    {
      byte[] message = new byte[6]
      {
        0x44, 0x14, 0x00, 0x00, 0x00, 0x00
      };
      return TimeCodeCommand(message, time);
    }

    /// <summary>
    /// Set the record-out edit preset time.
    /// </summary>
    /// <remarks>Some VTRs may not support this command.</remarks>
    public static DeviceCommand OutPreset(TimeCode time)
    {
      byte[] message = new byte[6]
      {
        0x44, 0x15, 0x00, 0x00, 0x00, 0x00
      };
      return TimeCodeCommand(message, time);
    }

    /// <summary>
    /// Set the record-preroll edit preset time.
    /// </summary>
    /// <remarks>Some VTRs may not support this command.</remarks>
    public static DeviceCommand PrerollPreset(TimeCode time)
    {
      byte[] message = new byte[6]
      {
        0x44, 0x31, 0x00, 0x00, 0x00, 0x00
      };
      return TimeCodeCommand(message, time);
    }

    /// <summary>
    /// Gets or sets the function to call when this message is acknowledged.
    /// </summary>
    public DeviceMessageReceived Callback
    {
      get
      {
        return callback;
      }
      set
      {
        callback = value;
      }
    }

    /// <summary>
    /// Create an empty command message.
    /// </summary>
    /// <param name="message">Raw command message.</param>
    public DeviceCommand(byte[] message) :
      base(message)
    {
    }
  }
}
