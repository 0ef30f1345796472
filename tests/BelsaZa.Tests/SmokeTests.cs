using System.IO;
using RenriTec.Controllers;
using Xunit;

namespace BelsaZa.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void DatabaseIsCreated()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
            new InitializationController(path).InitializeDatabaseOnFirstStart();
            Assert.True(File.Exists(path));
        }
    }
}
