namespace Tests
{
    using System;
    using System.IO;
    using selmcrmi.ProfilesSettings;
    using Xunit;

    /// <summary>
    /// The rule dialogs of the scanning profiles page (008) and the action profiles store.
    /// </summary>
    [Collection("RulesStore")]
    public class RuleDialogsTests
    {
        public RuleDialogsTests()
        {
            // every test starts from the shipped data
            Directory.CreateDirectory(selmcrmi.Config.DataFolder);
            File.Copy(Path.Combine(Home.Built, "Data", "ActionProfiles.xml"), Path.Combine(selmcrmi.Config.DataFolder, "ActionProfiles.xml"), true);
        }

        [Fact]
        public void ActionProfileIsStoredAndReadBackByIdAndByName()
        {
            ActionProfile profile = new ActionProfile { Name = "Mail admins", SendEmailNotification = true, RunFile = true, RunFilePath = "/bin/true" };
            profile.EmailNotificationUsers.Add(Guid.NewGuid());
            ProfilesManager.AddActionProfile(profile);
            Assert.NotEqual(Guid.Empty, profile.Id);

            ActionProfile byName = ProfilesManager.GetActionProfileByName("mail ADMINS");
            Assert.Equal(profile.Id, byName.Id);
            Assert.True(byName.SendEmailNotification && byName.RunFile && !byName.Archive);
            Assert.Equal(profile.EmailNotificationUsers, byName.EmailNotificationUsers);

            byName.Name = "Mail the admins";
            byName.Archive = true;
            ProfilesManager.UpdateActionProfile(byName);
            ActionProfile byId = ProfilesManager.GetActionProfileById(profile.Id);
            Assert.Equal("Mail the admins", byId.Name);
            Assert.True(byId.Archive);
            Assert.Null(ProfilesManager.GetActionProfileByName("Mail admins"));
            Assert.Equal(2, ProfilesManager.GetActionProfiles().Count);
            Assert.Throws<ArgumentException>(() => ProfilesManager.UpdateActionProfile(new ActionProfile { Id = Guid.NewGuid() }));
        }
    }
}
