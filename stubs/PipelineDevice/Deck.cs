// Stand-in for the Pipeline capture/playout device, written from the client code (Obratia.Soa.Pipeline DeviceCommand,
// DeviceMessage, DeviceStatus, LogEngine/PrintEngine controllers): not a rebuilt device. This file is
// the VTR on the device's RS-422 port: a tape whose time code moves as the deck plays, cues, stops and
// ejects, driven by Sony 9-pin commands and reported as a 9-pin status message; an auto edit (or
// preview) from the in, out and preroll presets records what a RECORD session receives between them.
using System;
using System.Diagnostics;

namespace PipelineDevice
{
    public class Deck
    {
        private enum Mode { Stop, Play, Record, FastForward, Rewind, Jog, Variable, Shuttle, Cueing, Eject }

        /// <summary>Cueing takes this many frame periods, whatever the distance; an auto edit postrolls as long.</summary>
        private const int CueFrames = 15;

        private readonly Format format;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private long mark;
        private double position, speed;
        private Mode mode;
        private bool cued;
        private int cue, jump = -1;
        private long jumpAt;
        private int inPoint, outPoint, preroll;
        /// <summary>An auto edit or a preview runs from its preroll point to its postroll.</summary>
        private bool edit, preview;

        /// <summary>The deck's local switch: its status says so and transport commands are acknowledged but not acted on.</summary>
        public volatile bool Local;
        /// <summary>
        /// The RS-422 cable between the device and the deck is out: the status holds only the
        /// device's link-down flag, and commands get a NAK.
        /// </summary>
        public volatile bool Disconnected;

        /// <summary>The edit mode of the last edit preset (41 30 m or 42 30 m f): 0x20 assemble, 0x40 insert with 0x10 video, 0x01/0x02 audio.</summary>
        public byte EditMode;

        /// <summary>A tape in, playing from the given frame count.</summary>
        public Deck(Format format, int start)
        {
            this.format = format;
            position = start;
            Set(Mode.Play, 1);
        }

        /// <summary>
        /// The device's frame clock: the number of frame periods since it started. The tape moves
        /// frame by frame on it, so that the frames sent for consecutive periods of a playing tape
        /// carry consecutive time codes.
        /// </summary>
        public long Frame
        {
            get { return clock.Elapsed.Ticks / format.Period.Ticks; }
        }

        /// <summary>How long until the frame clock reaches the frame.</summary>
        public TimeSpan Due(long frame)
        {
            return TimeSpan.FromTicks(frame * format.Period.Ticks) - clock.Elapsed;
        }

        /// <summary>The tape's time code now, as a frame count from midnight.</summary>
        public int Position
        {
            get { return PositionAt(Frame); }
        }

        /// <summary>The tape's time code at a frame of the frame clock (at the latest change if earlier).</summary>
        public int PositionAt(long frame)
        {
            lock (this)
            {
                Update(frame);
                return (int)Math.Floor(Math.Max(0, position + speed * Math.Max(0, frame - mark)));
            }
        }

        public bool TapeOut
        {
            get { lock (this) return mode == Mode.Eject; }
        }

        /// <summary>
        /// Brings the tape to the frame: past a break in its time code it reads on from there; a cue
        /// whose time is up leaves it standing cued at the cue point.
        /// </summary>
        private void Update(long frame)
        {
            if (jump >= 0 && frame >= jumpAt)
            {
                position = jump;
                mark = jumpAt;
                jump = -1;
            }
            if (mode == Mode.Cueing && Frame >= mark + CueFrames)
            {
                mark += CueFrames;
                position = cue;
                mode = edit ? Mode.Play : Mode.Stop;
                speed = edit ? 1 : 0;
                cued = !edit;
            }
            long end = mark + (long)(outPoint + CueFrames - position);
            if (edit && mode == Mode.Play && frame >= end)
            {
                position = outPoint + CueFrames;
                mark = end;
                mode = Mode.Stop;
                speed = 0;
                edit = false;
            }
        }

        /// <summary>An auto edit (not a preview) is between its in and out points at the position.</summary>
        private bool Editing(double at)
        {
            return edit && !preview && mode == Mode.Play && at >= inPoint && at < outPoint;
        }

        /// <summary>
        /// Whether the tape records a stream (0 video, 1 audio, 2 application data) at a frame of the
        /// frame clock: during an edit, every stream in assemble mode, the chosen ones in insert mode.
        /// </summary>
        public bool Recording(long frame, int stream)
        {
            int at = PositionAt(frame);
            lock (this)
                return Editing(at) && ((EditMode & 0x20) != 0 || stream == 0 && (EditMode & 0x10) != 0 || stream == 1 && (EditMode & 0x03) != 0);
        }

        private void Set(Mode next, double rate)
        {
            Update(Frame);
            long now = Frame;
            position = Math.Max(0, position + speed * Math.Max(0, now - mark));
            mark = now;
            mode = next;
            speed = rate;
            cued = false;
            edit = false;
        }

        /// <summary>Speed of a jog, variable or shuttle command: 10^(N/32 - 2) times play speed.</summary>
        private static double Speed(byte[] command)
        {
            double n = command.Length > 2 ? command[2] : 0;
            if (command.Length > 3)
                n += command[3] / 256.0;
            return Math.Pow(10, n / 32 - 2);
        }

        private static int Bcd(byte value)
        {
            return (value >> 4) * 10 + (value & 15);
        }

        /// <summary>The time code F S M H (BCD, frames halved at 40 frames a second and more) in bytes 2 to 5, as a frame count.</summary>
        private int Time(byte[] command)
        {
            int frames = Bcd(command[2]);
            if (format.Modulus >= 40)
                frames *= 2;
            return format.FromDigits(Bcd(command[5]), Bcd(command[4]), Bcd(command[3]), frames);
        }

        /// <summary>
        /// Acts on one 9-pin command (no checksum) and gives the deck's reply, ACK (10 01). Transport
        /// commands move the tape (none while it is out); presets are kept for an auto edit (20 42) or
        /// preview (20 40), which cues to the in point less the preroll and plays from there to the out
        /// point and a postroll; the others (auto mode) are acknowledged only.
        /// </summary>
        public byte[] Execute(byte[] command)
        {
            lock (this)
            {
                int type = command[0] >> 4, id = command.Length > 1 ? command[1] : -1;
                if (Disconnected)
                    return new byte[] { 0x11, 0x12, 0x00 };
                if (type == 2 && mode != Mode.Eject && !Local)
                {
                    switch (id)
                    {
                        case 0x00: Set(Mode.Stop, 0); break;
                        case 0x01: Set(Mode.Play, 1); break;
                        case 0x02: Set(Mode.Record, 1); break;
                        case 0x0F: Set(Mode.Eject, 0); break;
                        case 0x10: Set(Mode.FastForward, 30); break;
                        case 0x20: Set(Mode.Rewind, -30); break;
                        case 0x11: Set(Mode.Jog, Speed(command)); break;
                        case 0x21: Set(Mode.Jog, -Speed(command)); break;
                        case 0x12: Set(Mode.Variable, Speed(command)); break;
                        case 0x22: Set(Mode.Variable, -Speed(command)); break;
                        case 0x13: Set(Mode.Shuttle, Speed(command)); break;
                        case 0x23: Set(Mode.Shuttle, -Speed(command)); break;
                        case 0x31:
                            Set(Mode.Cueing, 0);
                            cue = Time(command);
                            break;
                        case 0x40:
                        case 0x42:
                            Set(Mode.Cueing, 0);
                            cue = inPoint - preroll;
                            edit = true;
                            preview = id == 0x40;
                            break;
                    }
                }
                if (type == 4)
                {
                    switch (id)
                    {
                        case 0x14: inPoint = Time(command); break;
                        case 0x15: outPoint = Time(command); break;
                        case 0x31: preroll = Time(command); break;
                        case 0x30: EditMode = command[2]; break;
                    }
                }
                return new byte[] { 0x10, 0x01 };
            }
        }

        /// <summary>
        /// A break in the tape's recorded time code: from the next frame on, the tape reads from the
        /// given frame count and moves on as before.
        /// </summary>
        public void Break(int position)
        {
            lock (this)
            {
                jump = position;
                jumpAt = Frame + 1;
            }
        }

        /// <summary>
        /// The status sense reply 7B 20 with eleven data bytes, the bits DeviceStatus reads: data0
        /// Local 0x01, TapeOut 0x20; data1 Play, Record, FF, Rewind, Eject, Stop; data2 Cued, Reverse, Variable,
        /// Jog, Shuttle, ServoLock; data4 Cueing (Preroll), Preview, AutoEdit, Edit; data10 NTSC 0x01
        /// and RS-422 link down 0x08.
        /// </summary>
        public byte[] Status()
        {
            lock (this)
            {
                Update(Frame);
                byte[] s = new byte[13];
                s[0] = 0x7B;
                s[1] = 0x20;
                if (Disconnected)
                {
                    s[12] = (byte)(0x08 | (format.Modulus % 30 == 0 ? 0x01 : 0));
                    return s;
                }
                s[2] = (byte)((mode == Mode.Eject ? 0x20 : 0) | (Local ? 0x01 : 0));
                bool editing = Editing(position + speed * Math.Max(0, Frame - mark));
                s[3] = (byte)(editing ? 0x03 : mode == Mode.Play ? 0x01 : mode == Mode.Record ? 0x03 : mode == Mode.FastForward ? 0x04 :
                    mode == Mode.Rewind ? 0x08 : mode == Mode.Eject ? 0x10 : mode == Mode.Stop ? 0x20 : 0);
                s[4] = (byte)((cued ? 0x01 : 0) | (speed < 0 ? 0x04 : 0) | (mode == Mode.Variable ? 0x08 : 0) |
                    (mode == Mode.Jog ? 0x10 : 0) | (mode == Mode.Shuttle ? 0x20 : 0) | (mode == Mode.Play || mode == Mode.Record ? 0x80 : 0));
                s[6] = (byte)((mode == Mode.Cueing ? 0x01 : 0) | (edit ? (preview ? 0x02 : 0x04) : 0) | (editing ? 0x10 : 0));
                s[12] = (byte)(format.Modulus % 30 == 0 ? 0x01 : 0);
                return s;
            }
        }
    }
}
