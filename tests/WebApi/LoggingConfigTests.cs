/*
 * Calls LoggingConfig.Register and checks that the text log listener it registers writes to the
 * file named in App.config. Both listeners are removed by name in finally, so the process-wide
 * LogProvider is left as it was found.
 */
using System.Web.Http;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.WebAPI;
using Xunit;

namespace SOLLALIO.Galileo.Tests.WebApi
{
    public class LoggingConfigTests
    {
        [Fact]
        public void A_log_path_naming_a_log_file_is_written_to_that_file()
        {
            // App.config sets ApplicationLogPath to galileo-tests.log.
            LoggingConfig.Register(new HttpConfiguration());
            try
            {
                // The listener is fetched by its registered name and cast so that its Filename can
                // be read.
                var text = (DefaultLogListener)LogProvider.Instance.GetListener("SOLLALIO.Galileo.WebAPI.TextLogListener");
                Assert.Equal("galileo-tests.log", text.Filename);
            }
            finally
            {
                LogProvider.Instance.RemoveListener("SOLLALIO.Galileo.WebAPI.TextLogListener");
                LogProvider.Instance.RemoveListener("SOLLALIO.Galileo.WebAPI.EventLogListener");
            }
        }
    }
}
