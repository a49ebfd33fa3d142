using NUnit.Framework;

using Talrabex.ExportService.Settings;

namespace Talrabex.ExportService.UI
{
    [TestFixture]
    public class SettingsInteractorTests
    {
        [Test]
        public void EUSI_Test()
        {
        }
    } 
}
