/*
 * An application RTP frame whose payload is read as a sequence of atoms. GetAtom returns the first
 * atom of the requested type.
 */
using System;
using System.Linq;

using Obratia.Soa.Net;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    [CLSCompliant(false)]
    public class PipelineAtomFrame :
        RtpApplicationFrame
    {
        public PipelineAtomFrame(PipelineAtomProfile profile) :
            base(profile)
        {
            
        }

        /// <summary>
        /// Parses the buffer again on every call. A payload of 4 bytes or less is not parsed, so
        /// the default value comes back, as it does when no atom matches.
        /// </summary>
        public Atom GetAtom(AtomType type)
        {
            var parser = new Parser();
            if (Length > 4)
                parser.Parse(Buffer, Length);
            return parser.Atoms.Where(a => a.Type == type).FirstOrDefault();
        }
    }
}
