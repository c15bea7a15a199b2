 using System;
 using System.Collections.Generic;
 using System.IO;
 using Obratia.Soa.Media;
 
 namespace Obratia.Soa.Media.Mp4
 {
     /// <summary>
     /// An item for <c>UserData</c>.
     /// </summary>
     public class UserDataItem : Box
     {
         /// <summary>
         /// Holds the raw payload after the box header; it stays null until Read runs or Data is
         /// set.
         /// </summary>
         byte[] buffer;
 
         /// <summary>
         /// Constructor to use with <c>Writer</c>.
         /// </summary>
         public UserDataItem(BoxType type)
             : base(type)
         {
             buffer = null;
         }
 
         /// <summary>
         /// Constructor to use with <c>Reader</c>.
         /// </summary>
         public UserDataItem(long position, uint size, BoxType type)
             : base(position, size, type)
         {
             buffer = null;
         }
 
         /// <summary>
         /// Gets and sets the item's binary contents.
         /// </summary>
         /// <remarks>
         /// Lazy evaluation, user must call <c>Reader.GetUserDataItem</c>.
         /// </remarks>
         public byte[] Data { get { return buffer; } set { buffer = value; } }
 
         /// <summary>
         /// <see cref="IWritable#GetSize()"/>
         /// </summary>
         protected internal override uint GetSize()
         {
             uint size = base.GetSize();
             // A null payload adds nothing, so the item is written as a bare box header.
             if (buffer != null)
                 size += (uint)buffer.Length;
             return size;
         }
 
         /// <summary>
         /// Reads from the stream.
         /// </summary>
         /// <param name="reader"><see cref="IReadable#Read(BinaryReader)"/></param>
         public override void Read(BinaryReader reader)
         {
             base.Read(reader);
 
             // The payload runs from after the header to the end of the box as given by its size.
             long count = GetNextPosition() - reader.BaseStream.Position;
             // This rejects a negative size, a size that cannot be read into an array, and a size
             // that runs past the end of the stream, so a corrupt size cannot cause a huge
             // allocation.
             if (count < 0 || count > int.MaxValue ||
                 count > reader.BaseStream.Length - reader.BaseStream.Position)
                 throw new InvalidDataException();

             buffer = reader.ReadBytes((int)count);
         }
 
         /// <summary>
         /// Writes to the stream.
         /// </summary>
         /// <param name="writer"><see cref="IWritable#Write(BinaryWriter)"/></param>
         public override void Write(BinaryWriter writer)
         {
             base.Write(writer);
 
             if (buffer != null)
                 writer.Write(buffer);
         }
     }
 
     /// <summary>
     /// A text UserData item.
     /// </summary>
     public class UserDataTextItem : UserDataItem
     {
         /// <summary>
         /// Represents one language record.
         /// </summary>
         public class Language
         {
             ushort code;
             string text;
 
             /// <summary>
             /// Construct from binary.
             /// </summary>
             public static Language Read(BinaryReader reader)
             {
                 // Each record is a 16-bit byte length, then a 16-bit language code, then that
                 // many bytes of UTF-8 text.
                 int size = reader.ReadUInt16();
                 ushort code = reader.ReadUInt16();
 
                 // A zero length gives empty text without reading any more bytes.
                 string text = 0 < size ? System.Text.Encoding.UTF8.GetString(reader.ReadBytes(size)) : String.Empty;
 
                 return new Language(code, text);
             }
 
             /// <summary>
             /// New text item constructor.
             /// </summary>
             public Language(ushort code, String text)
             {
                 this.code = code;
                 // Null text is stored as empty text so that GetSize and Write always have a
                 // string to encode.
                 this.text = (text != null) ? text : string.Empty;
             }
 
             /// <summary>
             /// Language code accessor.
             /// </summary>
             public ushort Code { get { return code; } }
 
             /// <summary>
             /// Localized text accessor.
             /// </summary>
             public string Text { get { return text; } }
 
             public uint GetSize()
             {
                 // 2 bytes of length plus 2 bytes of code, followed by the UTF-8 byte count, not
                 // the character count.
                 uint size = 2 + 2;
 
                 size += (uint)System.Text.Encoding.UTF8.GetByteCount(text);
 
                 return size;
             }
 
             /// <summary>
             /// Writes to the stream.
             /// </summary>
             public void Write(BinaryWriter writer)
             {
                 byte[] buf = System.Text.Encoding.UTF8.GetBytes(text);
 
                 // Text longer than 65535 UTF-8 bytes overflows this 16-bit length, and the result
                 // no longer matches GetSize.
                 writer.Write((ushort)buf.Length);
                 writer.Write(code);
                 writer.Write(buf);
             }
         }
 
         List<Language> languages;
 
         /// <summary>
         /// Constructor to use with <c>Writer</c>.
         /// </summary>
         public UserDataTextItem(BoxType type)
             : base(type)
         {
             languages = new List<Language>();
         }
 
         /// <summary>
         /// Constructor to use with <c>Reader</c>.
         /// </summary>
         public UserDataTextItem(long position, uint size, BoxType type)
             : base(position, size, type)
         {
             languages = new List<Language>();
         }
 
         /// <summary>
         /// Language list accessor.
         /// </summary>
         public List<Language> Languages { get { return languages; } }
 
         /// <summary>
         /// Adds a new language.
         /// </summary>
         public void AddLanguage(ushort code, string text)
         {
             languages.Add(new Language(code, text));
         }
 
         /// <summary>
         /// Gets size required to record this box.
         /// </summary>
         protected internal override uint GetSize()
         {
             uint size = base.GetSize();
             foreach (Language language in languages)
             {
                 size += language.GetSize();
             }
             return size;
         }
 
         /// <summary>
         /// Reads from the stream.
         /// </summary>
         /// <param name="reader"><see cref="IReadable#Read(BinaryReader)"/></param>
         public override void Read(BinaryReader reader)
         {
             base.Read(reader);
 
             // The base read keeps the payload as raw bytes; step back over it so that the records
             // are parsed into languages instead.
             reader.BaseStream.Position -= Data.Length;
             Data = null;
 
             // Records follow one another until the end of the box. A record that runs past that
             // end is not checked.
             for (long position = reader.BaseStream.Position;
                 position < GetNextPosition(); position = reader.BaseStream.Position)
             {
                 Language language = Language.Read(reader);
                 languages.Add(language);
             }
         }
 
         /// <summary>
         /// Writes to the stream.
         /// </summary>
         /// <param name="writer"><see cref="IWritable#Write(BinaryWriter)"/></param>
         public override void Write(BinaryWriter writer)
         {
             base.Write(writer);
             foreach (Language language in languages)
             {
                 language.Write(writer);
             }
         }
     }
 
     /// <summary>
     /// Movie limited information.
     /// </summary>
     public class UserData : Box
     {
         List<UserDataItem> items;
 
         /// <summary>
         /// Constructor to use with <c>Writer</c>.
         /// </summary>
         public UserData()
             : base(BoxType.udta)
         {
             items = new List<UserDataItem>();
         }
 
         /// <summary>
         /// Constructor to use with <c>Reader</c>.
         /// </summary>
         public UserData(long position, uint size)
             : base(position, size, BoxType.udta)
         {
             items = new List<UserDataItem>();
         }
 
         /// <summary>
         /// UserDataItem list accessor.
         /// </summary>
         public List<UserDataItem> Items
         {
             get
             {
                 return items;
             }
         }
 
         /// <summary>
         /// Gets size required to record this box.
         /// </summary>
         protected internal override uint GetSize()
         {
             uint size = base.GetSize();
             foreach (UserDataItem item in items)
             {
                 size += item.GetSize();
             }
             return size;
         }
 
         /// <summary>
         /// Reads from the stream.
         /// </summary>
         /// <param name="reader"><see cref="IReadable#Read(BinaryReader)"/></param>
         public override void Read(BinaryReader reader)
         {
             base.Read(reader);
 
             for (long position = reader.BaseStream.Position;
                 position < GetNextPosition(); position = reader.BaseStream.Position)
             {
                 uint size = reader.ReadUInt32();
                 // A zero size ends the list early, which tolerates a 32-bit zero terminator at
                 // the end of udta.
                 if (size == 0)
                     return;
 
                 BoxType type = (BoxType)FourCharacterCode.ReadUInt32(reader);
 
                 switch (type)
                 {
                     // meta boxes are skipped and are not kept, so they are lost on rewrite.
                     case BoxType.meta:
                         SkipBox.Skip(position, size, type, reader);
                         break;
 
                     default:
                         UserDataItem item;
 
                         // text items start with the copyright sign
                         if ((type & (BoxType)0xff000000) == (BoxType)0xa9000000)
                             item = new UserDataTextItem(position, size, type);
                         else
                             item = new UserDataItem(position, size, type);
 
                         item.Read(reader);
                         items.Add(item);
                         break;
                 }

                 // An item that leaves the stream where it started would make the loop spin, so it
                 // is rejected.
                 if (reader.BaseStream.Position <= position)
                     throw new InvalidDataException();
             }
         }
 
         /// <summary>
         /// Writes to the stream.
         /// </summary>
         /// <param name="writer"><see cref="IWritable#Write(BinaryWriter)"/></param>
         public override void Write(BinaryWriter writer)
         {
             base.Write(writer);
 
             foreach (UserDataItem item in items)
             {
                 item.Write(writer);
             }
         }
     }
 }
