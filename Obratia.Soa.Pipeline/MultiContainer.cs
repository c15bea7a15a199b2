/*
 * Combines several containers so one recording can produce more than one file. MultiContainer
 * forwards lifecycle, path and capability calls to each child container in list order. Its
 * GetWriter builds one child writer per container and wraps them in a MultiWriter, which forwards
 * every write call to each child writer the same way. ContainerWithReferenceMovieContainer pairs a
 * given container with a reference-style MovContainer on the same path. Its writer links an
 * MxfAtomWriter to a ReferenceMovWriter that follows it before indexing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Holds its children through the list passed in. A subclass may replace that list, as
    /// ContainerWithReferenceMovieContainer does after passing null to the constructor.
    /// </summary>
    [CollectionIdentifier("04050FB8-97BF-4172-A9AA-2A1AA04F4AF0")]
    public class MultiContainer : Container
    {
        /// <summary>
        /// List order is the order in which every fan-out call reaches the children and in which
        /// GetVideoProfile tries them.
        /// </summary>
        protected List<Container> containers;

        public static string DisplayName
        {
            get { return "Multi container"; }
        }

        public MultiContainer(List<Container> containers)
        {
            // The list reference is stored as given. A null list makes Name, Start and the other
            // forwarding members throw until containers is assigned.
            this.containers = containers;
        }

        public override string Name
        {
            get
            {
                // Joins child names with " + ", so children named "A" and "B" give "A + B". An
                // empty list, or a single child with an empty name, falls back to DisplayName.
                string name = "";
                int length = containers.Count;
                for (int i = 0; i < length; i++)
                {
                    name += containers[i].Name;
                    if (i != length - 1)
                    {
                        name += " + ";
                    }
                }
                if (name == "")
                {
                    return DisplayName;
                }
                return name;
            }
        }

        public override string Extension
        {
            get { return null; }
        }

        public override long WriterDelay
        {
            get
            {
                // The combined delay is the largest child delay, not the sum: children with 2 and
                // 5 give 5, and no children give 0.
                long delay = 0;
                foreach (Container container in containers)
                {
                    delay = Math.Max(delay, container.WriterDelay);
                }
                return delay;
            }
        }

        public override bool SupportsAudio(AudioFormat format, int channels, int rate)
        {
            // Starts at true, so a format counts as supported only if every child accepts it; with
            // an empty list every format is supported.
            bool supported = true;
            foreach (Container container in containers)
            {
                supported &= container.SupportsAudio(format, channels, rate);
            }
            return supported;
        }

        public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
        {
            bool supported = true;
            foreach (Container container in containers)
            {
                supported &= container.SupportsVideo(format, horizontal, vertical, rate);
            }
            return supported;
        }

        public override RtpProfile GetVideoProfile(Presentation presentation)
        {
            // Returns the first non-null profile in list order, so the earlier child wins when
            // several could carry the format. Returns null when none can.
            RtpProfile profile;
            foreach (Container container in containers)
            {
                profile = container.GetVideoProfile(presentation);
                if (profile != null)
                {
                    return profile;
                }
            }
            return null;
        }

        public override Vocabulary.Container GetContainer()
        {
            Vocabulary.Container container = base.GetContainer();
            container.Description = "Multi container";
            return container;
        }

        public override void SetContainer(Vocabulary.Container container)
        {
            base.SetContainer(container);
        }

        public override Writer GetWriter(Clip clip, TimeCode start, int duration)
        {
            // Child writers are created in the same order as the containers, which MultiWriter and
            // WriterWithReferenceMovieWriter follow when they walk the list.
            List<Writer> writers = new List<Writer>();
            foreach (Container container in containers)
            {
                writers.Add(container.GetWriter(clip, start, duration));
            }
            return new MultiWriter(this, writers, clip, start, duration);
        }

        /// <summary>
        /// Start, Stop and SetClipPath fan out in list order without catching exceptions, so one
        /// that throws keeps later children from being reached.
        /// </summary>
        public override void Start()
        {
            foreach (Container container in containers)
            {
                container.Start();
            }
        }

        public override void Stop()
        {
            foreach (Container container in containers)
            {
                container.Stop();
            }
        }

        public override void SetClipPath(Clip clip)
        {
            foreach (Container container in containers)
            {
                container.SetClipPath(clip);
            }
        }
    }

    /// <summary>
    /// Holds exactly two children: the wrapped container first and a reference-style MovContainer
    /// second.
    /// </summary>
    [CollectionIdentifier("3A62ABC1-A3D8-49a1-A81E-A2504B6C5E85")]
    public class ContainerWithReferenceMovieContainer : MultiContainer
    {
        public static new string DisplayName
        {
            get { return "Container with reference movie container"; }
        }

        public ContainerWithReferenceMovieContainer(Container container)
            : base(null)
        {
            // The MovContainer takes the wrapped container's Path, so both write under the same
            // path.
            MovContainer movContainer = new MovContainer
            {
                Style = MovWriter.Reference,
                Path = container.Path
            };
            // Order matters: the wrapped container must come before the MovContainer.
            // WriterWithReferenceMovieWriter only links a ReferenceMovWriter to an MxfAtomWriter
            // it has already passed in the list.
            containers = new List<Container>() { container, movContainer };
        }

        public override Writer GetWriter(Clip clip, TimeCode start, int duration)
        {
            List<Writer> writers = new List<Writer>();
            foreach (Container container in containers)
            {
                writers.Add(container.GetWriter(clip, start, duration));
            }
            // Built the same way as MultiContainer.GetWriter except for the wrapper type, which
            // adds the linking step in WriteIndex.
            return new WriterWithReferenceMovieWriter(this, writers, clip, start, duration);
        }
    }

    /// <summary>
    /// Forwards each writer call to every child writer in list order and keeps no media state of
    /// its own. Start and duration go to the base only to back its own properties.
    /// </summary>
    public class MultiWriter : Writer
    {
        MultiContainer container;
        protected List<Writer> writers;

        public MultiWriter(MultiContainer container, List<Writer> writers, Clip clip, TimeCode start, int duration)
            : base(clip, start, duration)
        {
            this.container = container;
            this.writers = writers;
        }

        public override void Dispose()
        {
            foreach (Writer writer in writers)
            {
                writer.Dispose();
            }
        }

        protected MultiContainer Container
        {
            get { return container; }
        }

        public override void WriteIndex(TimeCode time)
        {
            foreach (Writer writer in writers)
            {
                writer.WriteIndex(time);
            }
        }

        public override void BeginMedia(TimeCode time)
        {
            foreach (Writer writer in writers)
            {
                writer.BeginMedia(time);
            }
        }

        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            foreach (Writer writer in writers)
            {
                writer.WriteMedia(time, video, audio, application);
            }
        }

        public override void EndMedia()
        {
            foreach (Writer writer in writers)
            {
                writer.EndMedia();
            }
        }
    }

    public class WriterWithReferenceMovieWriter : MultiWriter
    {
        public WriterWithReferenceMovieWriter(ContainerWithReferenceMovieContainer container, List<Writer> writers, Clip clip, TimeCode start, int duration)
            : base(container, writers, clip, start, duration)
        {
        }

        /// <summary>
        /// Walks the children once and remembers the most recent MxfAtomWriter. A
        /// ReferenceMovWriter met after it gets that writer as its ReferenceWriter before its own
        /// WriteIndex runs. If the MxfAtomWriter comes later in the list, or is absent, no link is
        /// made.
        /// </summary>
        public override void WriteIndex(TimeCode time)
        {
            MxfAtomWriter mxfAtomWriter = null;
            foreach (Writer writer in writers)
            {
                if (writer is MxfAtomWriter)
                {
                    mxfAtomWriter = writer as MxfAtomWriter;
                }
                if (mxfAtomWriter != null && writer is ReferenceMovWriter)
                {
                    ReferenceMovWriter referenceMovWriter = writer as ReferenceMovWriter;
                    referenceMovWriter.ReferenceWriter = mxfAtomWriter;
                }
                // Each writer is indexed in list order, so the MxfAtomWriter indexes before the
                // reference writer linked to it.
                writer.WriteIndex(time);
            }
        }
    }
}
