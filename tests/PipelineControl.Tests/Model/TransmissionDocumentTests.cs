using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Xunit;

namespace PipelineControl.Tests.Model
{
    public class TransmissionDocumentTests
    {
        /// <summary>
        /// A schedule sent in four datagrams, the third arriving after the fourth and the fourth
        /// sent again, is read once every byte has come.
        /// </summary>
        [Fact]
        public void DocumentIsReadWhenDatagramsComeOutOfOrder()
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new ScheduleDocument().Serialize());
            int part = bytes.Length / 4 + 1;
            var transmission = new TransmissionDocument(Guid.NewGuid());

            foreach (int index in new[] { 0, 1, 3, 2, 3 })
            {
                byte[] datagram = new byte[] { 0 }.Concat(bytes.Skip(index * part).Take(part)).ToArray();
                transmission.FillDocument(bytes.Length, index * part, datagram, 1);
            }

            object document = typeof(TransmissionDocument).GetField("document", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(transmission);
            Assert.IsType<ScheduleDocument>(document);
        }
    }
}
