/*
 * Turns configuration protection on and then off through SecurityOptionsViewModel. The
 * DisplayDialog handler answers password prompts from a queue and counts any other dialog as the
 * refusal.
 */
using System.Collections.Generic;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Xunit;

namespace PipelineControl.Tests.ViewModel
{
    public class SecurityOptionsTests
    {
        /// <summary>
        /// The security tab: protection is switched on with a new password and off only with
        /// that password; a wrong one is answered with the refusal (a null dialog).
        /// </summary>
        [Theory]
        [InlineData("secret", false, false)]
        [InlineData("guess", true, true)]
        public void ProtectionIsRemovedOnlyWithItsPassword(string removalPassword, bool stillSecure, bool refused)
        {
            var options = new OptionsModel();
            // The stored password is kept here and written back in finally, so the model's
            // password ends as it began whatever the test does.
            string saved = options.SecureConfigurationPassword;
            try
            {
                options.SecureConfigurationPassword = "";
                var security = new SecurityOptionsViewModel(options);
                // The first answer becomes the password when protection goes on; the second is
                // offered when protection is turned off.
                var answers = new Queue<string>(new[] { "secret", removalPassword });
                bool refusal = false;
                security.DisplayDialog += (sender, info) =>
                {
                    var request = info as RequestStringArg;
                    if (request == null)
                    {
                        refusal = true;
                        return true;
                    }
                    request.Request = answers.Dequeue();
                    return true;
                };

                // Switching protection on asks once and stores the answer "secret" in the options
                // model.
                security.SecureConfiguration = true;
                Assert.True(security.SecureConfiguration);
                Assert.Equal("secret", options.SecureConfigurationPassword);

                security.SecureConfiguration = false;
                // With "secret", protection ends and no refusal appears; with "guess", protection
                // stays on and the refusal dialog is raised.
                Assert.Equal(stillSecure, security.SecureConfiguration);
                Assert.Equal(refused, refusal);
            }
            finally
            {
                options.SecureConfigurationPassword = saved;
            }
        }
    }
}
