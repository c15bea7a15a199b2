using Obratia.Soa.IO;
using Obratia.Soa.Media;
using Xunit;

namespace PipelineControl.Tests.Media
{
    public class AtomTests
    {
        // A VANC and a closed caption atom written into an atom stream and parsed back: the
        // caption becomes a ClosedCaptionAtom, the VANC atom keeps its bytes.
        [Fact]
        public void AtomsWrittenByParserParseBack()
        {
            Parser parser = new Parser();
            VancAtom vanc = new VancAtom(ByteOrder.LittleEndian);
            vanc.Add(new byte[] { 1, 2, 3 }, VancAtom.SpaceType.VerticalLuma, 9);
            parser.Atoms.Add(vanc);
            parser.Atoms.Add(new ClosedCaptionAtom(ByteOrder.LittleEndian, 0x94, 0x2c, 0x94, 0x2c));
            byte[] buffer = parser.Write(Atom.Signature);

            Parser read = new Parser();
            read.Parse(buffer, buffer.Length);

            Assert.Equal(2, read.Atoms.Count);
            Assert.Equal(vanc.Data, read[AtomType.Vanc].Data);
            Assert.IsType<ClosedCaptionAtom>(read[AtomType.CC]);
            Assert.Equal(new byte[] { 0x94, 0x2c, 0x94, 0x2c }, read[AtomType.CC].Data);
        }
    }
}
