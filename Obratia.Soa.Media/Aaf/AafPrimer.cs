/*
 * Holds a table of 16-bit property identifiers for AAF object classes, written in hex as private
 * compile-time constants of AafPrimer, a subclass of the MXF Primer type. Each region is named
 * after one class, and each constant is named PID_, then that class, then the property. In most
 * regions the high byte is shared by the class's properties and the low byte counts up from 01:
 * 0x0b03 is OperationGroup's third property. The class declares only constants and no fields or
 * methods, so it holds no state and needs no call order.
 */
using System;
using System.Collections.Generic;
using Obratia.Soa.Media.Mxf;

namespace Obratia.Soa.Media.Aaf
{
    /// <summary>
    /// Every member is a private const, so Primer and any class derived from AafPrimer cannot name
    /// these identifiers. A const value is fixed at compile time and copied into each expression
    /// inside this class that uses it.
    /// </summary>
    public class AafPrimer : Primer
    {
        #region InterchangeObject

        /// <summary>
        /// The high byte 0x01 is shared by both InterchangeObject properties and the low byte
        /// numbers them. For example, 0x0102 is 1 × 256 + 2 = 258.
        /// </summary>
        private const Int32 PID_InterchangeObject_ObjClass = 0x0101;
        private const Int32 PID_InterchangeObject_Generation = 0x0102;

        #endregion

        #region Component

        /// <summary>
        /// Component's five identifiers run without a break from 0x0201 to 0x0205, in the same
        /// order as they are declared.
        /// </summary>
        private const Int32 PID_Component_DataDefinition = 0x0201;
        private const Int32 PID_Component_Length = 0x0202;
        private const Int32 PID_Component_KLVData = 0x0203;
        private const Int32 PID_Component_UserComments = 0x0204;
        private const Int32 PID_Component_Attributes = 0x0205;

        #endregion

        #region EdgeCode

        /// <summary>
        /// The high byte steps from 0x02 to 0x04 here, and no constant in this class has 0x03 as
        /// its high byte.
        /// </summary>
        private const Int32 PID_EdgeCode_Start = 0x0401;
        private const Int32 PID_EdgeCode_FilmKind = 0x0402;
        private const Int32 PID_EdgeCode_CodeFormat = 0x0403;
        private const Int32 PID_EdgeCode_Header = 0x0404;

        #endregion

        #region EssenceGroup

        private const Int32 PID_EssenceGroup_Choices = 0x0501;
        private const Int32 PID_EssenceGroup_StillFrame = 0x0502;

        #endregion

        #region Event

        /// <summary>
        /// Event uses high byte 0x06, and no constant uses 0x07.
        /// </summary>
        private const Int32 PID_Event_Position = 0x0601;
        private const Int32 PID_Event_Comment = 0x0602;

        #endregion

        #region GPITrigger

        /// <summary>
        /// GPITrigger has a single property at 0x0801.
        /// </summary>
        private const Int32 PID_GPITrigger_ActiveState = 0x0801;

        #endregion

        #region CommentMarker

        private const Int32 PID_CommentMarker_Annotation = 0x0901;

        #endregion

        #region OperationGroup

        /// <summary>
        /// The hex digit b is 11, so OperationGroup's last identifier, 0x0b05, is 11 × 256 + 5 =
        /// 2821 in decimal. High byte 0x0a is not used by any constant here.
        /// </summary>
        private const Int32 PID_OperationGroup_Operation = 0x0b01;
        private const Int32 PID_OperationGroup_InputSegments = 0x0b02;
        private const Int32 PID_OperationGroup_Parameters = 0x0b03;
        private const Int32 PID_OperationGroup_BypassOverride = 0x0b04;
        private const Int32 PID_OperationGroup_Rendering = 0x0b05;

        #endregion

        #region NestedScope

        /// <summary>
        /// NestedScope's single property takes 0x0c01.
        /// </summary>
        private const Int32 PID_NestedScope_Slots = 0x0c01;

        #endregion

        #region Pulldown

        /// <summary>
        /// Pulldown's four identifiers run from 0x0d01 to 0x0d04.
        /// </summary>
        private const Int32 PID_Pulldown_InputSegment = 0x0d01;
        private const Int32 PID_Pulldown_PulldownKind = 0x0d02;
        private const Int32 PID_Pulldown_PulldownDirection = 0x0d03;
        private const Int32 PID_Pulldown_PhaseFrame = 0x0d04;

        #endregion

        #region ScopeReference

        /// <summary>
        /// ScopeReference uses high byte 0x0e and Selector uses 0x0f, each with two properties.
        /// </summary>
        private const Int32 PID_ScopeReference_RelativeScope = 0x0e01;
        private const Int32 PID_ScopeReference_RelativeSlot = 0x0e02;

        #endregion

        #region Selector

        private const Int32 PID_Selector_Selected = 0x0f01;
        private const Int32 PID_Selector_Alternates = 0x0f02;

        #endregion

        #region Sequence

        /// <summary>
        /// Sequence uses 0x10, the first high byte above 0x0f.
        /// </summary>
        private const Int32 PID_Sequence_Components = 0x1001;

        #endregion

        #region SourceReference

        /// <summary>
        /// SourceReference's four identifiers run from 0x1101 to 0x1104. The first is 17 × 256 + 1
        /// = 4353 in decimal.
        /// </summary>
        private const Int32 PID_SourceReference_SourceID = 0x1101;
        private const Int32 PID_SourceReference_SourceMobSlotID = 0x1102;
        private const Int32 PID_SourceReference_ChannelIDs = 0x1103;
        private const Int32 PID_SourceReference_MonoSourceSlotIDs = 0x1104;

        #endregion

        #region SourceClip

        /// <summary>
        /// SourceClip's start time and its fade-in and fade-out lengths and types run from 0x1201
        /// to 0x1205.
        /// </summary>
        private const Int32 PID_SourceClip_StartTime = 0x1201;
        private const Int32 PID_SourceClip_FadeInLength = 0x1202;
        private const Int32 PID_SourceClip_FadeInType = 0x1203;
        private const Int32 PID_SourceClip_FadeOutLength = 0x1204;
        private const Int32 PID_SourceClip_FadeOutType = 0x1205;

        #endregion

        #region HTMLClip

        /// <summary>
        /// HTMLClip takes high byte 0x14, and no constant has 0x13 as its high byte.
        /// </summary>
        private const Int32 PID_HTMLClip_BeginAnchor = 0x1401;
        private const Int32 PID_HTMLClip_EndAnchor = 0x1402;

        #endregion

        #region Timecode

        /// <summary>
        /// Timecode uses 0x15. TimecodeStream uses 0x16, and TimecodeStream12M uses 0x17, a high
        /// byte of its own.
        /// </summary>
        private const Int32 PID_Timecode_Start = 0x1501;
        private const Int32 PID_Timecode_FPS = 0x1502;
        private const Int32 PID_Timecode_Drop = 0x1503;

        #endregion

        #region TimecodeStream

        private const Int32 PID_TimecodeStream_SampleRate = 0x1601;
        private const Int32 PID_TimecodeStream_Source = 0x1602;
        private const Int32 PID_TimecodeStream_SourceType = 0x1603;

        #endregion

        #region TimecodeStream12M

        /// <summary>
        /// TimecodeStream12M gets its own high byte, 0x17. It does not extend TimecodeStream's
        /// 0x16xx numbers.
        /// </summary>
        private const Int32 PID_TimecodeStream12M_IncludeSync = 0x1701;

        #endregion

        #region Transition

        /// <summary>
        /// Transition holds two identifiers, 0x1801 and 0x1802, and ContentStorage holds two,
        /// 0x1901 and 0x1902.
        /// </summary>
        private const Int32 PID_Transition_OperationGroup = 0x1801;
        private const Int32 PID_Transition_CutPoint = 0x1802;

        #endregion

        #region ContentStorage

        private const Int32 PID_ContentStorage_Mobs = 0x1901;
        private const Int32 PID_ContentStorage_EssenceData = 0x1902;

        #endregion

        #region ControlPoint

        /// <summary>
        /// ControlPoint begins at low byte 02, and no constant in this class takes 0x1a01. Code
        /// that maps these values must not assume each class starts at low byte 01.
        /// </summary>
        private const Int32 PID_ControlPoint_Value = 0x1a02;
        private const Int32 PID_ControlPoint_Time = 0x1a03;
        private const Int32 PID_ControlPoint_EditHint = 0x1a04;

        #endregion

        #region DefinitionObject

        /// <summary>
        /// DefinitionObject uses 0x1b. The next region in this class, OperationDefinition, jumps to
        /// 0x1e.
        /// </summary>
        private const Int32 PID_DefinitionObject_Identification = 0x1b01;
        private const Int32 PID_DefinitionObject_Name = 0x1b02;
        private const Int32 PID_DefinitionObject_Description = 0x1b03;

        #endregion

        #region OperationDefinition

        /// <summary>
        /// The low bytes run 01 to 03 and then 06 to 09. No constant here takes 0x1e04 or 0x1e05.
        /// </summary>
        private const Int32 PID_OperationDefinition_DataDefinition = 0x1e01;
        private const Int32 PID_OperationDefinition_IsTimeWarp = 0x1e02;
        private const Int32 PID_OperationDefinition_DegradeTo = 0x1e03;
        private const Int32 PID_OperationDefinition_OperationCategory = 0x1e06;
        private const Int32 PID_OperationDefinition_NumberInputs = 0x1e07;
        private const Int32 PID_OperationDefinition_Bypass = 0x1e08;
        private const Int32 PID_OperationDefinition_ParametersDefined = 0x1e09;
        
        #endregion

        #region ParameterDefinition

        /// <summary>
        /// ParameterDefinition takes low bytes 01 and 03 under 0x1f, and nothing here takes 0x1f02.
        /// </summary>
        private const Int32 PID_ParameterDefinition_Type = 0x1f01;
        private const Int32 PID_ParameterDefinition_DisplayUnits = 0x1f03;

        #endregion

        #region PluginDefinition

        /// <summary>
        /// PluginDefinition's twenty identifiers start at 0x2203 and run without a break to 0x2216.
        /// The hex count passes 0x2209, then 0x220a through 0x220f, then 0x2210.
        /// </summary>
        private const Int32 PID_PluginDefinition_PluginCategory = 0x2203;
        private const Int32 PID_PluginDefinition_VersionNumber = 0x2204;
        private const Int32 PID_PluginDefinition_VersionString = 0x2205;
        private const Int32 PID_PluginDefinition_Manufacturer = 0x2206;
        private const Int32 PID_PluginDefinition_ManufacturerInfo = 0x2207;
        private const Int32 PID_PluginDefinition_ManufacturerID = 0x2208;
        private const Int32 PID_PluginDefinition_Platform = 0x2209;
        private const Int32 PID_PluginDefinition_MinPlatformVersion = 0x220a;
        private const Int32 PID_PluginDefinition_MaxPlatformVersion = 0x220b;
        private const Int32 PID_PluginDefinition_Engine = 0x220c;
        private const Int32 PID_PluginDefinition_MinEngineVersion = 0x220d;
        private const Int32 PID_PluginDefinition_MaxEngineVersion = 0x220e;
        private const Int32 PID_PluginDefinition_PluginAPI = 0x220f;
        private const Int32 PID_PluginDefinition_MinPluginAPI = 0x2210;
        private const Int32 PID_PluginDefinition_MaxPluginAPI = 0x2211;
        private const Int32 PID_PluginDefinition_SoftwareOnly = 0x2212;
        private const Int32 PID_PluginDefinition_Accelerator = 0x2213;
        private const Int32 PID_PluginDefinition_Locators = 0x2214;
        private const Int32 PID_PluginDefinition_Authentication = 0x2215;
        private const Int32 PID_PluginDefinition_DefinitionObject = 0x2216;

        #endregion

        #region CodecDefinition

        /// <summary>
        /// CodecDefinition takes 0x2301 and 0x2302, and ContainerDefinition takes 0x2401.
        /// </summary>
        private const Int32 PID_CodecDefinition_FileDescriptorClass = 0x2301;
        private const Int32 PID_CodecDefinition_DataDefinitions = 0x2302;

        #endregion

        #region ContainerDefinition

        private const Int32 PID_ContainerDefinition_EssenceIsIdentified = 0x2401;

        #endregion

        #region Dictionary

        /// <summary>
        /// Dictionary's nine identifiers start at low byte 03 and run to 0x260b. No constant here
        /// takes 0x2601 or 0x2602.
        /// </summary>
        private const Int32 PID_Dictionary_OperationDefinitions = 0x2603;
        private const Int32 PID_Dictionary_ParameterDefinitions = 0x2604;
        private const Int32 PID_Dictionary_DataDefinitions = 0x2605;
        private const Int32 PID_Dictionary_PluginDefinitions = 0x2606;
        private const Int32 PID_Dictionary_CodecDefinitions = 0x2607;
        private const Int32 PID_Dictionary_ContainerDefinitions = 0x2608;
        private const Int32 PID_Dictionary_InterpolationDefinitions = 0x2609;
        private const Int32 PID_Dictionary_KLVDataDefinitions = 0x260a;
        private const Int32 PID_Dictionary_TaggedValueDefinitions = 0x260b;

        #endregion

        #region EssenceData

        /// <summary>
        /// MobID and Data share high byte 0x27, but SampleIndex is 0x2b01, a high byte used by no
        /// other constant. Regions group names by class, not by high byte.
        /// </summary>
        private const Int32 PID_EssenceData_MobID = 0x2701;
        private const Int32 PID_EssenceData_Data = 0x2702;
        private const Int32 PID_EssenceData_SampleIndex = 0x2b01;

        #endregion

        #region EssenceDescriptor

        /// <summary>
        /// EssenceDescriptor's single identifier is 0x2f01.
        /// </summary>
        private const Int32 PID_EssenceDescriptor_Locator = 0x2f01;

        #endregion

        #region FileDescriptor

        /// <summary>
        /// The low bytes run 01, 02 and then 04 to 06. No constant here takes 0x3003.
        /// </summary>
        private const Int32 PID_FileDescriptor_SampleRate = 0x3001;
        private const Int32 PID_FileDescriptor_Length = 0x3002;
        private const Int32 PID_FileDescriptor_ContainerFormat = 0x3004;
        private const Int32 PID_FileDescriptor_CodecDefinition = 0x3005;
        private const Int32 PID_FileDescriptor_LinkedSlotID = 0x3006;

        #endregion

        #region AIFCDescriptor

        /// <summary>
        /// AIFCDescriptor takes 0x3101.
        /// </summary>
        private const Int32 PID_AIFCDescriptor_Summary = 0x3101;

        #endregion

        #region DigitalImageDescriptor

        /// <summary>
        /// The twenty-six DigitalImageDescriptor identifiers cover 0x3201 through 0x321a, since
        /// 0x1a is 26, and none is repeated.
        /// </summary>
        private const Int32 PID_DigitalImageDescriptor_Compression = 0x3201;
        private const Int32 PID_DigitalImageDescriptor_StoredHeight = 0x3202;
        private const Int32 PID_DigitalImageDescriptor_StoredWidth = 0x3203;
        private const Int32 PID_DigitalImageDescriptor_SampledHeight = 0x3204;
        private const Int32 PID_DigitalImageDescriptor_SampledWidth = 0x3205;
        private const Int32 PID_DigitalImageDescriptor_SampledXOffset = 0x3206;
        private const Int32 PID_DigitalImageDescriptor_SampledYOffset = 0x3207;
        private const Int32 PID_DigitalImageDescriptor_DisplayHeight = 0x3208;
        private const Int32 PID_DigitalImageDescriptor_DisplayWidth = 0x3209;
        private const Int32 PID_DigitalImageDescriptor_DisplayXOffset = 0x320a;
        private const Int32 PID_DigitalImageDescriptor_DisplayYOffset = 0x320b;
        private const Int32 PID_DigitalImageDescriptor_FrameLayout = 0x320c;
        private const Int32 PID_DigitalImageDescriptor_VideoLineMap = 0x320d;
        private const Int32 PID_DigitalImageDescriptor_ImageAspectRatio = 0x320e;
        private const Int32 PID_DigitalImageDescriptor_AlphaTransparency = 0x320f;
        private const Int32 PID_DigitalImageDescriptor_TransferCharacteristic = 0x3210;
        /// <summary>
        /// ColorPrimaries and CodingEquations, at 0x3219 and 0x321a, are declared before 0x3211. A
        /// const's value does not depend on where it is declared, so the order has no effect.
        /// </summary>
        private const Int32 PID_DigitalImageDescriptor_ColorPrimaries = 0x3219;
        private const Int32 PID_DigitalImageDescriptor_CodingEquations = 0x321a;
        private const Int32 PID_DigitalImageDescriptor_ImageAlignmentFactor = 0x3211;
        private const Int32 PID_DigitalImageDescriptor_FieldDominance = 0x3212;
        private const Int32 PID_DigitalImageDescriptor_FieldStartOffset = 0x3213;
        private const Int32 PID_DigitalImageDescriptor_FieldEndOffset = 0x3214;
        private const Int32 PID_DigitalImageDescriptor_SignalStandard = 0x3215;
        private const Int32 PID_DigitalImageDescriptor_StoredF2Offset = 0x3216;
        private const Int32 PID_DigitalImageDescriptor_DisplayF2Offset = 0x3217;
        private const Int32 PID_DigitalImageDescriptor_ActiveFormatDescriptor = 0x3218;

        #endregion

        #region CDCIDescriptor

        /// <summary>
        /// The CDCIDescriptor low bytes run 01 to 09 and then 0b. No constant here takes 0x330a.
        /// </summary>
        private const Int32 PID_CDCIDescriptor_ComponentWidth = 0x3301;
        private const Int32 PID_CDCIDescriptor_HorizontalSubsampling = 0x3302;
        private const Int32 PID_CDCIDescriptor_ColorSiting = 0x3303;
        private const Int32 PID_CDCIDescriptor_BlackReferenceLevel = 0x3304;
        private const Int32 PID_CDCIDescriptor_WhiteReferenceLevel = 0x3305;
        private const Int32 PID_CDCIDescriptor_ColorRange = 0x3306;
        private const Int32 PID_CDCIDescriptor_PaddingBits = 0x3307;
        private const Int32 PID_CDCIDescriptor_VerticalSubsampling = 0x3308;
        private const Int32 PID_CDCIDescriptor_AlphaSamplingWidth = 0x3309;
        private const Int32 PID_CDCIDescriptor_ReversedByteOrder = 0x330b;

        #endregion

        #region RGBADescriptor

        /// <summary>
        /// RGBADescriptor starts at 0x3401 and then resumes at 0x3403. No constant here takes
        /// 0x3402.
        /// </summary>
        private const Int32 PID_RGBADescriptor_PixelLayout = 0x3401;
        private const Int32 PID_RGBADescriptor_Palette = 0x3403;
        private const Int32 PID_RGBADescriptor_PaletteLayout = 0x3404;
        private const Int32 PID_RGBADescriptor_ScanningDirection = 0x3405;
        private const Int32 PID_RGBADescriptor_ComponentMaxRef = 0x3406;
        private const Int32 PID_RGBADescriptor_ComponentMinRef = 0x3407;
        private const Int32 PID_RGBADescriptor_AlphaMaxRef = 0x3408;
        private const Int32 PID_RGBADescriptor_AlphaMinRef = 0x3409;

        #endregion

        #region TIFFDescriptor

        /// <summary>
        /// TIFFDescriptor jumps from high byte 0x34 to 0x37. No constant in this class uses 0x35 or
        /// 0x36.
        /// </summary>
        private const Int32 PID_TIFFDescriptor_IsUniform = 0x3701;
        private const Int32 PID_TIFFDescriptor_IsContiguous = 0x3702;
        private const Int32 PID_TIFFDescriptor_LeadingLines = 0x3703;
        private const Int32 PID_TIFFDescriptor_TrailingLines = 0x3704;
        private const Int32 PID_TIFFDescriptor_JPEGTableID = 0x3705;
        private const Int32 PID_TIFFDescriptor_Summary = 0x3706;

        #endregion

        #region WAVEDescriptor

        /// <summary>
        /// WAVEDescriptor's single summary identifier is 0x3801.
        /// </summary>
        private const Int32 PID_WAVEDescriptor_Summary = 0x3801;

        #endregion

        #region FilmDescriptor

        /// <summary>
        /// FilmDescriptor's eight identifiers run from 0x3901 to 0x3908.
        /// </summary>
        private const Int32 PID_FilmDescriptor_FilmFormat = 0x3901;
        private const Int32 PID_FilmDescriptor_FrameRate = 0x3902;
        private const Int32 PID_FilmDescriptor_PerforationsPerFrame = 0x3903;
        private const Int32 PID_FilmDescriptor_FilmAspectRatio = 0x3904;
        private const Int32 PID_FilmDescriptor_Manufacturer = 0x3905;
        private const Int32 PID_FilmDescriptor_Model = 0x3906;
        private const Int32 PID_FilmDescriptor_FilmGaugeFormat = 0x3907;
        private const Int32 PID_FilmDescriptor_FilmBatchNumber = 0x3908;

        #endregion

        #region TapeDescriptor

        /// <summary>
        /// TapeDescriptor's eight identifiers run from 0x3a01 to 0x3a08.
        /// </summary>
        private const Int32 PID_TapeDescriptor_FormFactor = 0x3a01;
        private const Int32 PID_TapeDescriptor_VideoSignal = 0x3a02;
        private const Int32 PID_TapeDescriptor_TapeFormat = 0x3a03;
        private const Int32 PID_TapeDescriptor_Length = 0x3a04;
        private const Int32 PID_TapeDescriptor_ManufacturerID = 0x3a05;
        private const Int32 PID_TapeDescriptor_Model = 0x3a06;
        private const Int32 PID_TapeDescriptor_TapeBatchNumber = 0x3a07;
        private const Int32 PID_TapeDescriptor_TapeStock = 0x3a08;

        #endregion

        #region Header

        /// <summary>
        /// Header takes low bytes 01 to 07 and then 09 to 0b. No constant here takes 0x3b08.
        /// </summary>
        private const Int32 PID_Header_ByteOrder = 0x3b01;
        private const Int32 PID_Header_LastModified = 0x3b02;
        private const Int32 PID_Header_Content = 0x3b03;
        private const Int32 PID_Header_Dictionary = 0x3b04;
        private const Int32 PID_Header_Version = 0x3b05;
        private const Int32 PID_Header_IdentificationList = 0x3b06;
        private const Int32 PID_Header_ObjectModelVersion = 0x3b07;
        private const Int32 PID_Header_OperationalPattern = 0x3b09;
        private const Int32 PID_Header_EssenceContainers = 0x3b0a;
        private const Int32 PID_Header_DescriptiveSchemes = 0x3b0b;

        #endregion

        #region Identification

        /// <summary>
        /// Identification's nine identifiers run from 0x3c01 to 0x3c09.
        /// </summary>
        private const Int32 PID_Identification_CompanyName = 0x3c01;
        private const Int32 PID_Identification_ProductName = 0x3c02;
        private const Int32 PID_Identification_ProductVersion = 0x3c03;
        private const Int32 PID_Identification_ProductVersionString = 0x3c04;
        private const Int32 PID_Identification_ProductID = 0x3c05;
        private const Int32 PID_Identification_Date = 0x3c06;
        private const Int32 PID_Identification_ToolkitVersion = 0x3c07;
        private const Int32 PID_Identification_Platform = 0x3c08;
        private const Int32 PID_Identification_GenerationAUID = 0x3c09;

        #endregion

        #region NetworkLocator

        /// <summary>
        /// NetworkLocator takes 0x4001 and TextLocator takes 0x4101. No constant here has a high
        /// byte from 0x3d upward that falls between them in these two regions.
        /// </summary>
        private const Int32 PID_NetworkLocator_URLString = 0x4001;

        #endregion

        #region TextLocator

        private const Int32 PID_TextLocator_Name = 0x4101;

        #endregion

        #region Mob

        /// <summary>
        /// Mob's nine identifiers cover 0x4401 to 0x4409.
        /// </summary>
        private const Int32 PID_Mob_MobID = 0x4401;
        private const Int32 PID_Mob_Name = 0x4402;
        private const Int32 PID_Mob_Slots = 0x4403;
        private const Int32 PID_Mob_LastModified = 0x4404;
        private const Int32 PID_Mob_CreationTime = 0x4405;
        private const Int32 PID_Mob_UserComments = 0x4406;
        private const Int32 PID_Mob_KLVData = 0x4407;
        /// <summary>
        /// Attributes, at 0x4409, is declared before UsageCode, at 0x4408. Declaration order does
        /// not change either value.
        /// </summary>
        private const Int32 PID_Mob_Attributes = 0x4409;
        private const Int32 PID_Mob_UsageCode = 0x4408;

        #endregion

        #region CompositionMob

        /// <summary>
        /// CompositionMob takes 0x4501 to 0x4504.
        /// </summary>
        private const Int32 PID_CompositionMob_DefaultFadeLength = 0x4501;
        private const Int32 PID_CompositionMob_DefFadeType = 0x4502;
        private const Int32 PID_CompositionMob_DefFadeEditUnit = 0x4503;
        private const Int32 PID_CompositionMob_Rendering = 0x4504;

        #endregion

        #region SourceMob

        /// <summary>
        /// SourceMob has one identifier, 0x4701, and no constant here takes high byte 0x46.
        /// </summary>
        private const Int32 PID_SourceMob_EssenceDescription = 0x4701;

        #endregion

        #region MobSlot

        /// <summary>
        /// MobSlot's four identifiers run from 0x4801 to 0x4804.
        /// </summary>
        private const Int32 PID_MobSlot_SlotID = 0x4801;
        private const Int32 PID_MobSlot_SlotName = 0x4802;
        private const Int32 PID_MobSlot_Segment = 0x4803;
        private const Int32 PID_MobSlot_PhysicalTrackNumber = 0x4804;

        #endregion

        #region EventMobSlot

        /// <summary>
        /// EventMobSlot uses 0x49 and TimelineMobSlot uses 0x4b. No constant takes 0x4a.
        /// </summary>
        private const Int32 PID_EventMobSlot_EditRate = 0x4901;
        private const Int32 PID_EventMobSlot_EventSlotOrigin = 0x4902;

        #endregion

        #region TimelineMobSlot

        private const Int32 PID_TimelineMobSlot_EditRate = 0x4b01;
        private const Int32 PID_TimelineMobSlot_Origin = 0x4b02;
        private const Int32 PID_TimelineMobSlot_MarkIn = 0x4b03;
        private const Int32 PID_TimelineMobSlot_MarkOut = 0x4b04;
        private const Int32 PID_TimelineMobSlot_UserPos = 0x4b05;

        #endregion

        #region Parameter

        /// <summary>
        /// Parameter's definition identifier is 0x4c01.
        /// </summary>
        private const Int32 PID_Parameter_Definition = 0x4c01;

        #endregion

        #region ConstantValue

        /// <summary>
        /// ConstantValue's 0x4d01 shares its high byte with KLVDataDefinition's 0x4d12, declared
        /// further down.
        /// </summary>
        private const Int32 PID_ConstantValue_Value = 0x4d01;

        #endregion

        #region VaryingValue

        /// <summary>
        /// VaryingValue's 0x4e01 and 0x4e02 share high byte 0x4e with AuxiliaryDescriptor's 0x4e11
        /// and 0x4e12, declared further down.
        /// </summary>
        private const Int32 PID_VaryingValue_Interpolation = 0x4e01;
        private const Int32 PID_VaryingValue_PointList = 0x4e02;

        #endregion

        #region TaggedValue

        /// <summary>
        /// TaggedValue takes low bytes 01 and 03 under 0x50.
        /// </summary>
        private const Int32 PID_TaggedValue_Name = 0x5001;
        private const Int32 PID_TaggedValue_Value = 0x5003;

        #endregion

        #region KLVData

        /// <summary>
        /// KLVData's value identifier is 0x5101.
        /// </summary>
        private const Int32 PID_KLVData_Value = 0x5101;

        #endregion

        #region DescriptiveMarker

        /// <summary>
        /// DescribedSlots, at 0x6102, is declared before Description, at 0x6101. DescriptiveClip
        /// later continues this high byte with 0x6103.
        /// </summary>
        private const Int32 PID_DescriptiveMarker_DescribedSlots = 0x6102;
        private const Int32 PID_DescriptiveMarker_Description = 0x6101;

        #endregion

        #region SoundDescriptor

        /// <summary>
        /// SoundDescriptor, AES3PCMDescriptor, PCMDescriptor and BWFImportDescriptor all share high
        /// byte 0x3d, and their low bytes interleave. For example, Sound takes 07, AES3PCM takes 08
        /// and PCM takes 09. A new identifier under 0x3d must be checked against all four regions.
        /// </summary>
        private const Int32 PID_SoundDescriptor_AudioSamplingRate = 0x3d03;
        private const Int32 PID_SoundDescriptor_Locked = 0x3d02;
        private const Int32 PID_SoundDescriptor_AudioRefLevel = 0x3d04;
        private const Int32 PID_SoundDescriptor_ElectroSpatial = 0x3d05;
        private const Int32 PID_SoundDescriptor_Channels = 0x3d07;
        private const Int32 PID_SoundDescriptor_QuantizationBits = 0x3d01;
        private const Int32 PID_SoundDescriptor_DialNorm = 0x3d0c;
        private const Int32 PID_SoundDescriptor_Compression = 0x3d06;

        #endregion

        #region DataEssenceDescriptor

        /// <summary>
        /// DataEssenceDescriptor takes 0x3e01, just above the shared 0x3d block.
        /// </summary>
        private const Int32 PID_DataEssenceDescriptor_DataEssenceCoding = 0x3e01;

        #endregion

        #region MultipleDescriptor

        /// <summary>
        /// MultipleDescriptor takes 0x3f01.
        /// </summary>
        private const Int32 PID_MultipleDescriptor_FileDescriptors = 0x3f01;

        #endregion

        #region DescriptiveClip

        /// <summary>
        /// DescriptiveClip takes 0x6103, the next low byte after DescriptiveMarker's two
        /// identifiers.
        /// </summary>
        private const Int32 PID_DescriptiveClip_DescribedSlotIDs = 0x6103;

        #endregion

        #region AES3PCMDescriptor

        /// <summary>
        /// AES3PCMDescriptor's low bytes 08, 0d, 0f and 10 to 13 fit between SoundDescriptor's
        /// numbers in the 0x3d block.
        /// </summary>
        private const Int32 PID_AES3PCMDescriptor_Emphasis = 0x3d0d;
        private const Int32 PID_AES3PCMDescriptor_BlockStartOffset = 0x3d0f;
        private const Int32 PID_AES3PCMDescriptor_AuxBitsMode = 0x3d08;
        private const Int32 PID_AES3PCMDescriptor_ChannelStatusMode = 0x3d10;
        private const Int32 PID_AES3PCMDescriptor_FixedChannelStatusData = 0x3d11;
        private const Int32 PID_AES3PCMDescriptor_UserDataMode = 0x3d12;
        private const Int32 PID_AES3PCMDescriptor_FixedUserData = 0x3d13;

        #endregion

        #region PCMDescriptor

        /// <summary>
        /// PCMDescriptor takes low bytes 09 to 0b, then 29 through 32. ChannelAssignment is the
        /// highest, at 0x3d32, though it is declared fourth.
        /// </summary>
        private const Int32 PID_PCMDescriptor_BlockAlign = 0x3d0a;
        private const Int32 PID_PCMDescriptor_SequenceOffset = 0x3d0b;
        private const Int32 PID_PCMDescriptor_AverageBPS = 0x3d09;
        private const Int32 PID_PCMDescriptor_ChannelAssignment = 0x3d32;
        private const Int32 PID_PCMDescriptor_PeakEnvelopeVersion = 0x3d29;
        private const Int32 PID_PCMDescriptor_PeakEnvelopeFormat = 0x3d2a;
        private const Int32 PID_PCMDescriptor_PointsPerPeakValue = 0x3d2b;
        private const Int32 PID_PCMDescriptor_PeakEnvelopeBlockSize = 0x3d2c;
        private const Int32 PID_PCMDescriptor_PeakChannels = 0x3d2d;
        private const Int32 PID_PCMDescriptor_PeakFrames = 0x3d2e;
        private const Int32 PID_PCMDescriptor_PeakOfPeaksPosition = 0x3d2f;
        private const Int32 PID_PCMDescriptor_PeakEnvelopeTimestamp = 0x3d30;
        private const Int32 PID_PCMDescriptor_PeakEnvelopeData = 0x3d31;

        #endregion

        #region KLVDataDefinition

        /// <summary>
        /// KLVDataDefinition's 0x4d12 sits under the same high byte as ConstantValue's 0x4d01.
        /// </summary>
        private const Int32 PID_KLVDataDefinition_KLVDataType = 0x4d12;

        #endregion

        #region AuxiliaryDescriptor

        /// <summary>
        /// AuxiliaryDescriptor takes low bytes 11 and 12 under 0x4e, above VaryingValue's 01 and
        /// 02.
        /// </summary>
        private const Int32 PID_AuxiliaryDescriptor_MimeType = 0x4e11;
        private const Int32 PID_AuxiliaryDescriptor_CharSet = 0x4e12;

        #endregion

        #region RIFFChunk

        /// <summary>
        /// RIFFChunk's ID, length and data take 0x4f01 to 0x4f03.
        /// </summary>
        private const Int32 PID_RIFFChunk_ChunkID = 0x4f01;
        private const Int32 PID_RIFFChunk_ChunkLength = 0x4f02;
        private const Int32 PID_RIFFChunk_ChunkData = 0x4f03;

        #endregion

        #region BWFImportDescriptor

        /// <summary>
        /// BWFImportDescriptor takes 0x3d15, 0x3d16 and 0x3d21 to 0x3d28. UnknownBWFChunks, at
        /// 0x3d33, is one past PCMDescriptor's 0x3d32.
        /// </summary>
        private const Int32 PID_BWFImportDescriptor_QltyFileSecurityReport = 0x3d15;
        private const Int32 PID_BWFImportDescriptor_QltyFileSecurityWave = 0x3d16;
        private const Int32 PID_BWFImportDescriptor_BextCodingHistory = 0x3d21;
        private const Int32 PID_BWFImportDescriptor_QltyBasicData = 0x3d22;
        private const Int32 PID_BWFImportDescriptor_QltyStartOfModulation = 0x3d23;
        private const Int32 PID_BWFImportDescriptor_QltyQualityEvent = 0x3d24;
        private const Int32 PID_BWFImportDescriptor_QltyEndOfModulation = 0x3d25;
        private const Int32 PID_BWFImportDescriptor_QltyQualityParameter = 0x3d26;
        private const Int32 PID_BWFImportDescriptor_QltyOperatorComment = 0x3d27;
        private const Int32 PID_BWFImportDescriptor_QltyCueSheet = 0x3d28;
        private const Int32 PID_BWFImportDescriptor_UnknownBWFChunks = 0x3d33;

        #endregion

        #region MPEGVideoDescriptor

        // Missing.
        private const Int32 PID_MPEGVideoDescriptor_SingleSequence = 0;
        private const Int32 PID_MPEGVideoDescriptor_ConstantBPictureCount = 0;
        private const Int32 PID_MPEGVideoDescriptor_CodedContentScanning = 0;
        private const Int32 PID_MPEGVideoDescriptor_LowDelay = 0;
        private const Int32 PID_MPEGVideoDescriptor_ClosedGOP = 0;
        private const Int32 PID_MPEGVideoDescriptor_IdenticalGOP = 0;
        private const Int32 PID_MPEGVideoDescriptor_MaxGOP = 0;
        private const Int32 PID_MPEGVideoDescriptor_MaxBPictureCount = 0;
        private const Int32 PID_MPEGVideoDescriptor_BitRate = 0;
        private const Int32 PID_MPEGVideoDescriptor_ProfileAndLevel = 0;

        #endregion

        #region ClassDefinition

        /// <summary>
        /// The regions from here to the end use high byte 0x00. Together their thirty identifiers
        /// fill 0x0003 through 0x0020 with no value repeated. This region takes 0x0008 to 0x000a.
        /// </summary>
        private const Int32 PID_ClassDefinition_ParentClass = 0x0008;
        private const Int32 PID_ClassDefinition_Properties = 0x0009;
        private const Int32 PID_ClassDefinition_IsConcrete = 0x000a;

        #endregion

        #region PropertyDefinition

        /// <summary>
        /// PropertyDefinition continues the 0x00 block with 0x000b to 0x000e.
        /// </summary>
        private const Int32 PID_PropertyDefinition_Type = 0x000b;
        private const Int32 PID_PropertyDefinition_IsOptional = 0x000c;
        private const Int32 PID_PropertyDefinition_LocalIdentification = 0x000d;
        private const Int32 PID_PropertyDefinition_IsUniqueIdentifier = 0x000e;

        #endregion

        #region TypeDefinitionInteger

        /// <summary>
        /// TypeDefinitionInteger takes 0x000f and 0x0010, so the low byte carries from 0f to 10.
        /// </summary>
        private const Int32 PID_TypeDefinitionInteger_Size = 0x000f;
        private const Int32 PID_TypeDefinitionInteger_IsSigned = 0x0010;

        #endregion

        #region TypeDefinitionStrongObjectReference

        /// <summary>
        /// The strong and weak object-reference regions take 0x0011 and 0x0012 to 0x0013 in turn.
        /// </summary>
        private const Int32 PID_TypeDefinitionStrongObjectReference_ReferencedType = 0x0011;

        #endregion

        #region TypeDefinitionWeakObjectReference

        private const Int32 PID_TypeDefinitionWeakObjectReference_ReferencedType = 0x0012;
        private const Int32 PID_TypeDefinitionWeakObjectReference_TargetSet = 0x0013;

        #endregion

        #region TypeDefinitionEnumeration

        /// <summary>
        /// TypeDefinitionEnumeration's element type, names and values take 0x0014 to 0x0016.
        /// </summary>
        private const Int32 PID_TypeDefinitionEnumeration_ElementType = 0x0014;
        private const Int32 PID_TypeDefinitionEnumeration_ElementNames = 0x0015;
        private const Int32 PID_TypeDefinitionEnumeration_ElementValues = 0x0016;

        #endregion

        #region TypeDefinitionFixedArray

        /// <summary>
        /// TypeDefinitionFixedArray takes 0x0017 and 0x0018.
        /// </summary>
        private const Int32 PID_TypeDefinitionFixedArray_ElementType = 0x0017;
        private const Int32 PID_TypeDefinitionFixedArray_ElementCount = 0x0018;

        #endregion

        #region TypeDefinitonVariableArray

        /// <summary>
        /// The variable array, set and string element types take 0x0019, 0x001a and 0x001b, one
        /// each.
        /// </summary>
        private const Int32 PID_TypeDefinitionVariableArray_ElementType = 0x0019;

        #endregion

        #region TypeDefinitionSet

        private const Int32 PID_TypeDefinitionSet_ElementType = 0x001a;

        #endregion

        #region TypeDefinitionString

        private const Int32 PID_TypeDefinitionString_ElementType = 0x001b;

        #endregion

        #region TypeDefinitionRecord

        /// <summary>
        /// TypeDefinitionRecord's member types and names take 0x001c and 0x001d.
        /// </summary>
        private const Int32 PID_TypeDefinitionRecord_MemberTypes = 0x001c;
        private const Int32 PID_TypeDefinitionRecord_MemberNames = 0x001d;

        #endregion

        #region TypeDefinitionRename

        /// <summary>
        /// TypeDefinitionRename takes 0x001e.
        /// </summary>
        private const Int32 PID_TypeDefinitionRename_RenamedType = 0x001e;

        #endregion

        #region TypeDefinitionExtendibleEnumeration

        /// <summary>
        /// TypeDefinitionExtendibleEnumeration ends the 0x00 block at 0x0020.
        /// </summary>
        private const Int32 PID_TypeDefinitionExtendibleEnumeration_ElementNames = 0x001f;
        private const Int32 PID_TypeDefinitionExtendibleEnumeration_ElementValues = 0x0020;

        #endregion

        #region MetaDefinition

        /// <summary>
        /// MetaDefinition takes 0x0005 to 0x0007, just below ClassDefinition's 0x0008.
        /// </summary>
        private const Int32 PID_MetaDefinition_Identification = 0x0005;
        private const Int32 PID_MetaDefinition_Name = 0x0006;
        private const Int32 PID_MetaDefinition_Description = 0x0007;

        #endregion

        #region MetaDictionary

        /// <summary>
        /// MetaDictionary holds the lowest values in the 0x00 block, 0x0003 and 0x0004. The
        /// compiler does not check that constants are unique, so any new identifier must be
        /// compared by hand with every region.
        /// </summary>
        private const Int32 PID_MetaDictionary_ClassDefinitions = 0x0003;
        private const Int32 PID_MetaDictionary_TypeDefinitions = 0x0004;

        #endregion
    }
}
