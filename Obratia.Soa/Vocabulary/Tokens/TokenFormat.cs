namespace Obratia.Soa.Vocabulary.Tokens
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Describes the display format of a given token type.
    /// </summary>
    [XmlType(Namespace = "urn:obratia.net:soa:core")]
    [Serializable]
    public enum TokenFormat
    {
        /// <summary>
        /// Indicates a twelve hour time format. Type format with Time.
        /// </summary>
        [TokenTypeAttribute(typeof(Time))]
        [TokenFormatString("HH.MM.SS (12-Hour)", "hh.mm.ss tt")]
        [TokenFormatToolTip("Example: 06.45.00 PM")]
        TwelveHour,

        /// <summary>
        /// Indicates a twentyfour hour time format. Type format with Time.
        /// </summary>
        [TokenTypeAttribute(typeof(Time))]
        [TokenFormatString("HH.MM.SS (24-Hour)", "HH.mm.ss")]
        [TokenFormatToolTip("Example: 18.45.00")]
        TwentyFourHour,

        /// <summary>
        /// Indicates a one digit counter. Type format with Counter.
        /// </summary>
        [TokenFormatString("1", "0")]
        [TokenFormatToolTip("Example: 1")]
        [TokenTypeAttribute(typeof(Counter))]
        OneDigit,

        /// <summary>
        /// Indicates a two digit counter. Type format with Counter.
        /// </summary>
        [TokenTypeAttribute(typeof(Counter))]
        [TokenFormatString("01", "00")]
        [TokenFormatToolTip("Example: 01")]
        TwoDigits,

        /// <summary>
        /// Indicates a three digit counter. Type format with Counter.
        /// </summary>
        [TokenTypeAttribute(typeof(Counter))]
        [TokenFormatString("001", "000")]
        [TokenFormatToolTip("Example: 001")]
        ThreeDigits,

        /// <summary>
        /// Indicates a four digit counter. Type format with Counter.
        /// </summary>
        [TokenTypeAttribute(typeof(Counter))]
        [TokenFormatString("0001", "0000")]
        [TokenFormatToolTip("Example: 0001")]
        FourDigits,

        /// <summary>
        /// Indicates a five digit counter. Type format with Counter.
        /// </summary>
        [TokenTypeAttribute(typeof(Counter))]
        [TokenFormatString("00001", "00000")]
        [TokenFormatToolTip("Example: 00001")]
        FiveDigits,

        /// <summary>
        /// Indicates a month, day, year format. Type format with Date.
        /// </summary>
        [TokenTypeAttribute(typeof(Date))]
        [TokenFormatString("MM-DD-YYYY", "MM-dd-yyyy")]
        [TokenFormatToolTip("Example: 04-26-2010")]
        MonthDayYear,

        /// <summary>
        /// Indicates a day, month year format. Type format with Date.
        /// </summary>
        [TokenTypeAttribute(typeof(Date))]
        [TokenFormatString("DD-MM-YYYY", "dd-MM-yyyy")]
        [TokenFormatToolTip("Example: 26-04-2010")]
        DayMonthYear,
        
        /// <summary>
        /// Indicates a year, month day format. Type format with Date.
        /// </summary>
        [TokenTypeAttribute(typeof(Date))]
        [TokenFormatString("YYYY-MM-DD", "yyyy-MM-dd")]
        [TokenFormatToolTip("Example: 2010-04-26")]
        YearMonthDay,

        /// <summary>
        /// Indicates a timecode format. Valid for MarkIn and MarkOut tokens only. Type format with Timecode
        /// </summary>
        [TokenTypeAttribute(typeof(MarkIn))]        
        [TokenTypeAttribute(typeof(MarkOut))]
        [TokenFormatString("00.00.00.00", "00.00.00;00")]
        [TokenFormatToolTip("Non-drop frame Example: 00.01.01.29\nDrop frame Example: 00.01.01;02")]
        TimeCode,

        /// <summary>
        /// Indicates a frame rate format. Valid for Framerate Tokens only. Type format with Framerate.
        /// </summary>
        [TokenFormatString("00.00 FPS", "00.00")]
        [TokenTypeAttribute(typeof(Framerate))]
        [TokenFormatToolTip("Example: 29.97 FPS")]
        Framerate,
    }
}
