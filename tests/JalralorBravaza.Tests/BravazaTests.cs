/*
 * Tests Bravaza's command interface: each test builds Bravaza instances for a random id, sends
 * tab-delimited commands through Exec and collects the answers raised on Chk. A title given to the
 * constructor is written to the id's title file only when none exists yet. Refused registrations
 * and challenges answer with a numeric code followed by a tab. Dispose removes the id's title and
 * key files, and also removes the Bravaza_dt root if this test created it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalralor.Bravaza;
using Xunit;

namespace JalralorBravaza.Tests
{
    // Bravaza keeps its files under CommonApplicationData; each test takes its own id and
    // deletes the files (and the folders, where it made them) that it leaves there.
    public class BravazaTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Bravaza_dt");
        private static readonly string Folder = Path.Combine(Root, "lst");
        private readonly bool _rootExisted = Directory.Exists(Root);
        /// <summary>
        /// Random.Next(99999) yields 0 to 99998, so ids fall in 900000 to 999998 and two tests
        /// rarely share the same files.
        /// </summary>
        private readonly int _id = 900000 + new Random().Next(99999);

        private string TitleFile => Path.Combine(Folder, $"Ls{_id}.dt");
        private string KeyFile => Path.Combine(Folder, $"Ls{_id}_key.dt");

        public void Dispose()
        {
            if (Directory.Exists(Folder))
            {
                File.Delete(TitleFile);
                File.Delete(KeyFile);
            }
            // _rootExisted is read when the test instance is built, so a root that was already
            // there is kept, and only one created during the test is removed with everything in
            // it.
            if (!_rootExisted && Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        private List<string> Send(Bravaza bravaza, string command)
        {
            var answers = new List<string>();
            // Subscribing before Exec captures every answer raised during the call; the handler
            // stays attached, so reusing the instance would add later answers to this list too.
            bravaza.Chk += answers.Add;
            bravaza.Exec(command);
            return answers;
        }

        [Fact]
        public void TitleIsWrittenOnceAndReturned()
        {
            Assert.Equal(new string[] { "" }, Send(new Bravaza(_id), "\tGetLicenseTitle\t"));
            new Bravaza(_id, "First");
            var bravaza = new Bravaza(_id, "Second");
            Assert.Equal(new[] { "First" }, Send(bravaza, "\tGetLicenseTitle\t"));
        }

        [Fact]
        public void RequestKeyIsEncryptedForTheBuiltInPublicKey()
        {
            var answers = Send(new Bravaza(_id), "\tGetReqKey\tclient");
            Assert.Equal(128, Convert.FromBase64String(Assert.Single(answers)).Length);
        }

        [Theory]
        [InlineData("", "1\t")]
        [InlineData("one line", "99\t")]
        [InlineData("made-up\nAAAA\n", "2\t")]
        public void RegistrationIsRefusedWithoutAValidKeyAndStoresNothing(string key, string code)
        {
            var answers = Send(new Bravaza(_id, "Title"), "\tRegisterLicense\t" + key);
            Assert.StartsWith(code, Assert.Single(answers));
            Assert.False(File.Exists(KeyFile));
        }

        [Fact]
        public void ChallengeAnswersCode1WithoutAValidStoredKey()
        {
            var bravaza = new Bravaza(_id, "Title");
            Assert.StartsWith("1\t", Assert.Single(Send(bravaza, "challenge")));
            File.WriteAllText(KeyFile, "stored\nAAAA\n");
            // A key file whose content is not a valid key changes the answer from code 1 to code
            // 2.
            Assert.StartsWith("2\t", Assert.Single(Send(new Bravaza(_id), "challenge")));
        }

        [Fact]
        public void ShortTagThrowsAndAnswersNothing()
        {
            var bravaza = new Bravaza(_id);
            var answers = new List<string>();
            bravaza.Chk += answers.Add;
            Assert.Throws<ArgumentException>(() => bravaza.Exec("abcd"));
            Assert.Empty(answers);
        }
    }
}
