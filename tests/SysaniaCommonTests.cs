/*
 * Tests the shared helpers the controller code uses. SerializObject must round-trip a
 * SaveDataCollection with its person-group cycles intact, and return null for a corrupt or missing
 * file. Pinyin initials are checked through ZJM and through a person's zjm property, which follows
 * renames. Tests also cover a setting written by ConfigurationMaster and the messages CheckName
 * returns for names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SysaniaCommon.Configuration;
using SysaniaCommon.Serializ;
using SysaniaCommon.Text;
using Xunit;
using ZalteTia.DataInfo;

namespace ZalteTia.Tests
{
    public class SysaniaCommonTests
    {
        [Fact]
        public void SaveDataCollectionRoundTripKeepsCycles()
        {
            var person = new PrivilegeInfo { Sid = 1, CardId = 4321, Name = "李四" };
            var group = new PrivilegeGroup { Sid = 0 };
            group.EmployeeList.Add(person);
            // The person and the group refer to each other, forming the cycle the round trip must
            // keep.
            person.PriGroup.Add(group);
            var saved = new SaveDataCollection
            {
                Employees = new Dictionary<uint, PrivilegeInfo> { { person.CardId, person } },
                TimeGroupList = new Dictionary<int, TimeGroup> { { 255, new TimeGroup() } },
                PriGroupList = new List<PrivilegeGroup> { group },
                publicPassword = "8888",
            };
            // A unique temp path keeps runs apart, and the finally block removes the file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".all");
            var ser = new SerializObject();
            try
            {
                Assert.True(ser.Serialize(path, saved));
                var back = ser.DeSerialize<SaveDataCollection>(path);
                var backPerson = back.Employees[4321];
                Assert.Equal("李四", backPerson.Name);
                Assert.Equal("8888", back.publicPassword);
                // Object identity survives in both directions: the group's member is the
                // dictionary's person, and the person's group is the list's group.
                Assert.Same(backPerson, back.PriGroupList[0].EmployeeList[0]);
                Assert.Same(back.PriGroupList[0], backPerson.PriGroup[0]);
                Assert.Equal(saved.Count, back.Count);

                // Both unreadable content and a missing file make DeSerialize return null rather
                // than throw.
                File.WriteAllText(path, "not a saved file");
                Assert.Null(ser.DeSerialize<SaveDataCollection>(path));
                Assert.Null(ser.DeSerialize<SaveDataCollection>(path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData("张三", "ZS")]
        [InlineData("王小明 A1", "WXM A1")]
        [InlineData("欧阳", "OY")]
        public void PinyinInitials(string name, string initials)
        {
            // Characters other than Han, such as spaces, letters and digits, are kept as they are,
            // so "王小明 A1" gives "WXM A1".
            Assert.Equal(initials, ZJM.HZToPYSimple(name));
            Assert.Equal(initials, new PrivilegeInfo { Name = name }.zjm);
        }

        [Fact]
        public void InitialsFollowARename()
        {
            var person = new PrivilegeInfo { Name = "王小明" };
            Assert.Equal("WXM", person.zjm);
            // zjm is derived from the current Name, so the initials change after a rename.
            person.Name = "李晓明";
            Assert.Equal("LXM", person.zjm);
        }

        [Fact]
        public void SettingSurvivesAFreshRead()
        {
            // A fresh key ensures that the Get returning null is not affected by an earlier run's
            // settings.
            string key = "test" + Guid.NewGuid().ToString("N");
            Assert.Null(ConfigurationMaster.Get(key));
            ConfigurationMaster.Set(key, "/dev/pts/9");
            // Set writes to the settings file at once as a key=value line.
            Assert.Contains(key + "=/dev/pts/9", File.ReadAllLines(ConfigurationMaster.SettingsFile));
            Assert.Equal("/dev/pts/9", ConfigurationMaster.Get(key));
        }

        /// <summary>
        /// Mixed Han, Latin, digit and space names pass with an empty message. An empty name, a
        /// hyphen and eleven Han characters each get their own message.
        /// </summary>
        [Theory]
        [InlineData("张三 Li 2", "")]
        [InlineData("", "姓名不能为空")]
        [InlineData("a-b", SysaniaCommon.CommonHandler.RegularLettersError)]
        [InlineData("一二三四五六七八九十一", "姓名最长为20个字母或10个汉字")]
        public void PersonNameRules(string name, string error)
        {
            Assert.Equal(error, new PrivilegeInfo { Name = name }.CheckName());
        }
    }
}
