/*
 * Checks the SOAP requests that the Agility and Vantage client singletons send, against a one-shot
 * HttpListener on a free local port. Serve starts the listener and runs the client call on the
 * test thread. Meanwhile a background task takes the single request, stores its path, SOAPAction
 * header and body in the fields, and answers with a canned SOAP 1.1 envelope. Each test then
 * checks both the value parsed from the reply and the recorded request.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk;
using Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk;
using Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient;
using ConditionList = Obratia.Soa.Vocabulary.ConditionList;
using Xunit;

namespace PipelineControl.Tests.Plugins
{
    /// <summary>
    /// The requests the Agility and Vantage add-ins send for each clip, answered once by a listener
    /// on this machine; the endpoints come from the add-ins' own .dll.config files.
    /// </summary>
    public class SdkClientTests
    {
        /// <summary>
        /// The server task writes these and the test reads them after Serve returns; the wait in
        /// Serve's finally block runs before that, so the values are complete.
        /// </summary>
        private string path, action, body;

        [Fact]
        public void AgilityBasicJobIsPostedAndItsStatusRead()
        {
            JobSubmitStatus[] status = Serve(
                "<SubmitBasicJobResponse xmlns=\"http://anystream.com/agility/api\"><SubmitBasicJobResult>" +
                "<JobSubmitStatus><ExceptionText>No such profile</ExceptionText></JobSubmitStatus>" +
                "</SubmitBasicJobResult></SubmitBasicJobResponse>",
                port =>
                {
                    // Initialize points the singleton at this test's listener before the call is
                    // made.
                    WcfAgilitySdkClient.Instance.Initialize("127.0.0.1", port);
                    return WcfAgilitySdkClient.Instance.SubmitBasicJob(new BasicJob { SourceMedia = @"\\server\media\clip.mov", Title = "clip", JobProfile = "HD.job.awp" });
                });

            // The ExceptionText from the canned reply must reach status[0], which shows the
            // response was parsed and not just received.
            Assert.Equal("No such profile", status[0].ExceptionText);
            Assert.Equal("/AgilitySoap/AgilitySoapAPI.asmx", path);
            // Contains accepts the action whether or not the header wraps it in quotes.
            Assert.Contains("http://anystream.com/agility/api/SubmitBasicJob", action);
            Assert.Contains(@"<SourceMedia>\\server\media\clip.mov</SourceMedia>", body);
            Assert.Contains("<JobProfile>HD.job.awp</JobProfile>", body);
        }

        [Fact]
        public void VantageFileIsSubmittedToTheWorkflow()
        {
            Guid workflow = Guid.NewGuid(), job = Guid.NewGuid();
            Guid result = Serve(
                "<SubmitFileResponse xmlns=\"http://Obratia.Vantage.Sdk/2010/07\"><SubmitFileResult>" + job + "</SubmitFileResult></SubmitFileResponse>",
                port =>
                {
                    VantageWcfSdkClient.Instance.Initialize("127.0.0.1", port);
                    // The returned Guid must be the job id taken from the canned SubmitFileResult.
                    return VantageWcfSdkClient.Instance.Submit(workflow, @"\\server\media\clip.mov", new ConditionList(), "clip");
                });

            Assert.Equal(job, result);
            Assert.Equal("/WorkflowSubmit", path);
            Assert.Contains("http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFile", action);
            // The workflow Guid and the source path must both appear in the posted body.
            Assert.Contains(workflow.ToString(), body);
            Assert.Contains(@"\\server\media\clip.mov", body);
        }

        /// <summary>
        /// Answers exactly one request: the server task handles a single context and then ends.
        /// </summary>
        private T Serve<T>(string replyBody, Func<uint, T> call)
        {
            ushort port = Engines.PlayoutTests.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The task blocks in GetContext until the client connects, so it has to be running
            // before call is invoked.
            Task server = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                path = context.Request.Url.AbsolutePath;
                action = context.Request.Headers["SOAPAction"];
                body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // replyBody is placed inside a SOAP 1.1 envelope's Body element, since the clients
                // expect a full envelope back.
                byte[] reply = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + replyBody + "</s:Body></s:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            try
            {
                // The free port comes back as a ushort, and the clients' Initialize takes it as
                // uint.
                return call((uint)port);
            }
            finally
            {
                // Waits up to 5 seconds for the server task to finish, even if call threw, then
                // closes the listener so the port is released.
                server.Wait(5000);
                listener.Close();
            }
        }
    }
}
