using System;
using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorDefinition;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.Image;

namespace QUARORIO.Tests
{
    /// <summary>
    /// A job image as the workflow hands it on: channels, source description and colour process.
    /// </summary>
    public class TestImage : IImage
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public virtual string Name { get; set; } = "page.tif";

        public virtual CleanupBackupParams ImageFileCleanupBackupParams { get; set; }

        public virtual Sharpening SharpeningParameters { get; set; }

        public virtual IRipProperties RipProperties { get; set; }

        public IList<IChannel> Channels { get; } = new List<IChannel>();

        public IReadOnlyList<IImage> ReadOnlyChildsList { get; } = new List<IImage>();

        public ChannelOrder.Method LastChannelOrderCreationMethod { get; set; } = ChannelOrder.Method.BeepBeep_v15_x_and_higher;

        public ChannelOrder.Method LastChannelOrderCreationMethodSrc { get; set; }

        public Description SourceImageDescription { get; } = new Description();

        ISourceImageDescription IImage.SourceImageDescription => SourceImageDescription;

        public Process ColorProcess { get; } = new Process();

        IColorProcess IImage.ColorProcess => ColorProcess;

        public TestImage Add(string name, colorType type)
        {
            Channels.Add(new Channel { ChannelName = name, ColorDefinition = new ColorDefinition { ColorName = name, ColorType = type } });
            return this;
        }

        public class Channel : IChannel
        {
            public string ChannelName { get; set; }
            public bool Enabled { get; set; } = true;
            public ScreenInfo ScreenInfo { get; set; }
            public string CxFColorDefinition { get; set; }
            public ColorDefinition ColorDefinition { get; set; }
        }

        public class Description : ISourceImageDescription
        {
            public IDictionary<string, string> CxFColorDefinitions { get; } = new Dictionary<string, string>();
            public string cxfData { get; set; } = string.Empty;
            public IProcessDefinition ProcessDefinition { get; set; }
        }

        public class Process : IColorProcess
        {
            public ProofingType ProofType { get; set; }
            public StandardType TypeOfStandardDefinition { get; set; } = StandardType.EventCxF;
            public string StandardName { get; set; } = "Standard";
            public Guid StandardDetailID { get; set; }
            public bool PaperTintSimulation { get; set; }
            public object UsedProfile { get; set; }
        }
    }
}
