using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SysaniaCommon.Serializ;
using Xunit;
using ZalteTia.DataInfo;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.Tests
{
    /// <summary>
    /// The jobs that reach the door controller, each through the calls its view model makes, against the
    /// controller stand-in on a pseudo-terminal; what was written is checked by reading it back (loadCache).
    /// </summary>
    [Collection("Controller")]
    public class ControllerTests
    {
        /// <summary>
        /// A property rather than a field, so every use reads CacheManagement.Instance at that
        /// moment.
        /// </summary>
        static CacheManagement Cache => CacheManagement.Instance;

        /// <summary>A new person as the persons window adds one (EmployeeEditViewModel save).</summary>
        static PrivilegeInfo AddPerson(string name, uint card, bool single = true)
        {
            // The tests later cast the result to FingerPrivilegeInfo or ComboPrivilegeInfo, so the
            // runtime type follows the kind of controller logged in.
            PrivilegeInfo p = new EmployeeManagement().GenerateDataInfo();
            p.Name = name;
            p.CardId = card;
            // Group members are added with single set to false; single-person tests keep the
            // default true.
            p.SingleCard = single;
            // Add writes the person to the controller; a false result fails the test here instead
            // of at a later read-back.
            Assert.True(p.Add());
            return p;
        }

        static List<ComboPrivilegeInfo> AddGroupMembers()
        {
            // Members 1 to 3 get cards 10001, 10002 and 10003; the cast means this helper only
            // works after a combo login.
            return Enumerable.Range(1, 3).Select(i => (ComboPrivilegeInfo)AddPerson("成员" + i, 10000u + (uint)i, false)).ToList();
        }

        static List<uint> Cards(IEnumerable<PrivilegeInfo> people)
        {
            // Sorting makes the comparisons independent of the order in which the controller or
            // cache returns people.
            return people.Select(p => p.CardId).OrderBy(c => c).ToList();
        }

        /// <summary>ComboEmployeeEditViewModel save: select the finger slot, then send the four blocks.</summary>
        static void WriteTemplate(ComboPrivilegeInfo p, byte finger, byte[] template)
        {
            // WriteFingerData carries only a block index and bytes, so the finger slot and person
            // must be chosen by this call first.
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new WriteFingerID(finger, p.personId)));
            for (byte i = 0; i < 4; i++)
            {
                // Block i holds bytes i*128 to i*128+127; for i = 2 that is bytes 256 to 383 of
                // the 512-byte template.
                Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new WriteFingerData(i, template.Skip(i * 128).Take(128).ToArray())));
            }
        }

        /// <summary>The four 128-byte blocks of the current template (ComboRecordFingerViewModel.handleResult).</summary>
        static byte[] ReadTemplate()
        {
            // No slot is named here: the blocks come from whatever template the last capture or
            // CheckFingerData selected, concatenated in block order 0 to 3.
            return Enumerable.Range(0, 4).SelectMany(i => Controller.Send<byte[]>(new ReadFingerData((byte)i))).ToArray();
        }

        [Theory]
        [InlineData("ic", DeviceType.IC)]
        [InlineData("finger", DeviceType.FINGER)]
        [InlineData("combo", DeviceType.COMBO)]
        public void LoginSetsTheKindThenClockInfoAndVersionAreRead(string kind, DeviceType type)
        {
            // Start without logging in, so a wrong password can be tried first.
            Controller.Start(kind);
            Assert.False(ComManagement.Instance.sendLogin("654321"));
            Assert.True(ComManagement.Instance.sendLogin(Controller.Password));
            // The kind of controller is only known after a successful login.
            Assert.Equal(type, ServerType.deviceType);

            Assert.Equal(2000, Controller.Send<DateTime>(new ReadDeviceTime()).Year);
            // WriteDeviceTime takes no argument; the next read shows it sets the controller to the
            // PC's current time.
            Controller.Send<CmdAck>(new WriteDeviceTime());
            // The five-second window allows for the time the request and reply take on the serial
            // line.
            Assert.InRange(Controller.Send<DateTime>(new ReadDeviceTime()), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
            DeviceInfo info = Controller.Send<DeviceInfo>(new ReadDeviceInfo());
            // Only the combo controller answers with a ComboDeviceInfo.
            Assert.Equal(kind == "combo", info is ComboDeviceInfo);
            Assert.Equal(0, info.eventPosition);
            Assert.Equal(DeviceMode.Single, info.Mode);
            // Four single word characters separated by dots, such as 1.0.2.3.
            Assert.Matches(@"^\w\.\w\.\w\.\w$", Controller.Send<string>(new ReadVersion()));
        }

        /// <summary>
        /// The finger controller uses small card numbers (1 and 2), while ic and combo use 10001
        /// and 10002.
        /// </summary>
        [Theory]
        [InlineData("ic", 10001u, 10002u)]
        [InlineData("finger", 1u, 2u)]
        [InlineData("combo", 10001u, 10002u)]
        public void PersonAddEditChangeCardDelete(string kind, uint card, uint newCard)
        {
            Controller.Login(kind);
            PrivilegeInfo p = AddPerson("张三", card);
            Controller.Reload();
            // A second load without reConnect still returns the cached data, so the next line sees
            // the same person.
            Assert.True(Cache.loadCache()); // a second load without reConnect keeps what was read
            Assert.True(Cache.Employees.Values.Single().Compare(p));

            PrivilegeInfo back = Cache.Employees.Values.Single();
            back.Name = "李四";
            back.expireTime = new DateTime(2031, 5, 6, 7, 8, 9);
            // Name and expiry time are both written and then compared after reload.
            Assert.True(back.Edit());
            Controller.Reload();
            Assert.True(Cache.Employees.Values.Single().Compare(back));

            // replaceNewCard moves the person to the new card; the following asserts show the name
            // survives the change.
            Assert.True(Cache.Employees.Values.Single().replaceNewCard(newCard));
            Controller.Reload();
            Assert.Equal(newCard, Cache.Employees.Values.Single().CardId);
            Assert.Equal("李四", Cache.Employees.Values.Single().Name);

            Assert.True(Cache.Employees.Values.Single().delete());
            Controller.Reload();
            Assert.Empty(Cache.Employees);

            // A write that fails (no port) leaves the person on its old card.
            PrivilegeInfo kept = AddPerson("王五", card);
            // With the port pointing at a device that does not exist, every later send fails; the
            // next test's Start sets a real port again.
            ComManagement.Instance.CurrentPort = "/dev/ttyNone";
            Assert.False(kept.replaceNewCard(newCard));
            // On failure the in-memory person keeps the old card rather than taking the new one.
            Assert.Equal(card, kept.CardId);
        }

        [Fact]
        public void ComboPersonDeleteLeavesItsGroups()
        {
            Controller.Login("combo");
            var people = AddGroupMembers();
            // The same three members go into a multi-card group, the N+1 record (member 3 as main,
            // members 1 and 2 as the others) and an any-combination group.
            PrivilegeGroup group = new ComboPriGroupManagement().GenerateDataInfo();
            group.EmployeeList.AddRange(people);
            Assert.True(group.Add());
            // There is a single N+1 record rather than a list, so it is edited from a clone of the
            // cached one instead of being generated.
            NCardInfo nCard = Cache.nCard.Clone<NCardInfo>();
            nCard.person = people[2];
            nCard.personList = new List<ComboPrivilegeInfo>(people.Take(2));
            Assert.True(nCard.Edit());
            NCardGroupInfo any = new NGroupManagement().GenerateDataInfo();
            any.personList.AddRange(people);
            Assert.True(any.Add());
            Controller.Reload();

            // Deleting member 1 (card 10001) must remove it from all three structures, checked
            // below by card number.
            Assert.True(Cache.Employees[people[0].personId].delete());
            Controller.Reload();
            Assert.Equal(new[] { 10002u, 10003u }, Cards(Cache.PriGroupList.Single().EmployeeList));
            Assert.Equal(new[] { 10002u }, Cards(Cache.nCard.personList));
            Assert.Equal(new[] { 10002u, 10003u }, Cards(Cache.nGroupList.Single().personList));
        }

        [Fact]
        public void TimeGroupAddEditDelete()
        {
            Controller.Login("ic");
            TimeGroup group = new TimeGroupManagement().GenerateDataInfo();
            // An empty string from CheckGroupValid means the generated default group is valid.
            Assert.Equal(string.Empty, group.CheckGroupValid());
            Assert.True(group.Add());
            Controller.Reload();
            // TimeGroupList is keyed by the group's sid.
            TimeGroup back = Cache.TimeGroupList[group.sid];
            Assert.True(back.Compare(group));

            back.Starttime3 = DateTime.Parse("2016/3/17 18:30:00");
            back.Endtime3 = DateTime.Parse("2016/3/17 21:15:30");
            Assert.True(back.Edit());
            Controller.Reload();
            // Only the times of day are kept; the dates given above are dropped in the stored
            // third period.
            Assert.Equal("18:30:00-21:15:30", Cache.TimeGroupList[group.sid].Group3Info);

            Assert.True(Cache.TimeGroupList[group.sid].delete());
            Controller.Reload();
            Assert.False(Cache.TimeGroupList.ContainsKey(group.sid));
        }

        [Theory]
        [InlineData("ic")]
        [InlineData("combo")]
        public void MultiCardGroupAddEditDelete(string kind)
        {
            Controller.Login(kind);
            List<PrivilegeInfo> people = Enumerable.Range(1, 3).Select(i => AddPerson("成员" + i, 10000u + (uint)i, false)).ToList();
            // Combo controllers need their own group manager; ic uses the plain one.
            PriGroupManagement groups = kind == "combo" ? new ComboPriGroupManagement() : new PriGroupManagement();
            PrivilegeGroup group = groups.GenerateDataInfo();
            group.EmployeeList.AddRange(people.Take(2));
            Assert.True(group.Add());
            Controller.Reload();
            Assert.Equal(new[] { 10001u, 10002u }, Cards(Cache.PriGroupList.Single().EmployeeList));

            PrivilegeGroup back = Cache.PriGroupList.Single();
            back.EmployeeList.Add(Cache.Employees.Values.Single(p => p.CardId == 10003));
            // The group being edited is the only group, so no duplicate group is reported.
            Assert.False(back.haveSameGroup());
            Assert.True(back.Edit());
            Controller.Reload();
            Assert.Equal(new[] { 10001u, 10002u, 10003u }, Cards(Cache.PriGroupList.Single().EmployeeList));
            // Once in a group, a person's rights text is no longer the no-rights label.
            Assert.NotEqual("无权限", Cache.Employees.Values.First().PriInfo);

            Assert.True(Cache.PriGroupList.Single().delete());
            Controller.Reload();
            Assert.Empty(Cache.PriGroupList);
        }

        [Fact]
        public void NPlusOneWithItsCombinationMode()
        {
            Controller.Login("combo");
            var people = AddGroupMembers();
            // NCardEditViewModel save, then ChangeComboModeViewModel save with N+1 chosen
            NCardInfo nCard = Cache.nCard.Clone<NCardInfo>();
            nCard.person = people[0];
            nCard.personList = new List<ComboPrivilegeInfo>(people.Skip(1));
            nCard.CardsCount = 2;
            Assert.True(nCard.Edit());
            // The combination mode is written from the cached record itself with WriteNCard,
            // separate from the N+1 edit above.
            Cache.nCard.nCard = 1;
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new WriteNCard(Cache.nCard)));
            Controller.Reload();

            Assert.Equal(1, Cache.nCard.nCard);
            Assert.Equal(2, Cache.nCard.CardsCount);
            Assert.Equal(10001u, Cache.nCard.person.CardId);
            Assert.Equal(new[] { 10002u, 10003u }, Cards(Cache.nCard.personList));
            // A member of the N+1 list shows the N+1 rights label after reload.
            Assert.Equal("N+1权限", Cache.Employees[people[1].personId].PriInfo);
        }

        [Fact]
        public void AnyCombinationGroupAddEditDelete()
        {
            Controller.Login("combo");
            var people = AddGroupMembers();
            NCardGroupInfo group = new NGroupManagement().GenerateDataInfo();
            group.personList.AddRange(people.Take(2));
            // CardsCount is written with the group and read back below.
            group.CardsCount = 2;
            Assert.True(group.Add());
            Controller.Reload();
            Assert.Equal(new[] { 10001u, 10002u }, Cards(Cache.nGroupList.Single().personList));
            Assert.Equal(2, Cache.nGroupList.Single().CardsCount);

            NCardGroupInfo back = Cache.nGroupList.Single();
            // The cache holds PrivilegeInfo values, so the member is cast to the combo type the
            // list needs.
            back.personList.Add(Cache.Employees[people[2].personId] as ComboPrivilegeInfo);
            Assert.True(back.Edit());
            Controller.Reload();
            Assert.Equal(new[] { 10001u, 10002u, 10003u }, Cards(Cache.nGroupList.Single().personList));

            Assert.True(Cache.nGroupList.Single().delete());
            Controller.Reload();
            Assert.Empty(Cache.nGroupList);
        }

        [Theory]
        [InlineData("ic", 10001u, 777u)]
        [InlineData("finger", 1u, 77u)]
        [InlineData("combo", 10001u, 777u)]
        public void EventLogReadThenDeleted(string kind, uint card, uint unknown)
        {
            var device = Controller.Login(kind);
            AddPerson("张三", card);
            for (int i = 0; i < 9; i++)
            {
                // Swipes 2, 5 and 8 (i % 3 == 2) use a card no one holds, giving 3 failed events
                // and 6 by the added person.
                device.Swipe(i % 3 == 2 ? unknown : card);
            }
            // MainViewModel.doRefresh
            DeviceInfo info = Controller.Send<DeviceInfo>(new ReadDeviceInfo());
            // The event position counts all nine swipes, failed ones included.
            Assert.Equal(9, info.eventPosition);
            // reConnect comes before LoadEventList, as after a refresh in the main window.
            Cache.reConnect();
            Assert.True(Cache.LoadEventList(info.eventPosition, info.OverLoadFlag));
            Assert.Equal(9, Cache.EventList.Count);
            Assert.Equal(6, Cache.EventList.Count(e => e.CardHolder != null && e.CardHolder.Name == "张三" && e.ResultString != "验证失败"));
            Assert.Equal(3, Cache.EventList.Count(e => e.ResultString == "验证失败"));
            Assert.All(Cache.EventList, e => Assert.InRange(e.eventTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)));
            // The first successful event is an open-door event.
            Assert.Equal("开门", Cache.EventList.First(e => e.ResultString != "验证失败").EventName);

            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new DeleteAllEvent()));
            // Deleting all events resets the controller's event position to 0.
            Assert.Equal(0, Controller.Send<DeviceInfo>(new ReadDeviceInfo()).eventPosition);
        }

        [Fact]
        public void PublicAndAdminPasswordChange()
        {
            Controller.Login("ic");
            // ChangePublicPasswordViewModel: the old one is read back and compared
            Assert.Equal(string.Empty, Controller.Send<string>(new ReadPublicPassword()));
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new WritePublicPassword("2468")));
            Assert.Equal("2468", Controller.Send<string>(new ReadPublicPassword()));

            // ChangeAdminPasswordViewModel: the old one is checked by the controller
            Assert.False(Controller.Send<bool>(new ValidAdminPassword("111111")));
            Assert.True(Controller.Send<bool>(new ValidAdminPassword(Controller.Password)));
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new WriteAdminPassword("8888")));
            // After the change the old login password fails and only the new one works.
            Assert.False(ComManagement.Instance.sendLogin(Controller.Password));
            Assert.True(ComManagement.Instance.sendLogin("8888"));
        }

        [Fact]
        public void RemoteCardRead()
        {
            var device = Controller.Login("ic");
            Assert.Equal("12345678", Controller.Reader<string>(new ReadCardID(), () => device.Swipe(12345678)));
        }

        [Fact]
        public void FingerCaptureBindAndDelete()
        {
            var device = Controller.Login("finger");
            var p = (FingerPrivilegeInfo)AddPerson("张三", 1);
            // RecordFingerViewModel.getFingerID / handleResult, then the person is saved
            FingerResult capture = Controller.Reader<FingerResult>(new ReadFingerID(), () => device.Finger(5));
            Assert.Equal(5, capture.fingerId);
            Assert.Equal((byte)FingerHolderType.FH_NULL, capture.holdBy);
            Finger slot = p.fingerIDs[1];
            // The finger is bound to the person's card number cast to a byte, which fits because
            // finger-kind cards here are small numbers.
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new BindingFinger(capture.fingerId, (byte)p.CardId, slot.fingerAssign)));
            slot.fingerId = capture.fingerId;
            // Binding on the controller and saving the person are separate steps; the person's
            // Edit stores the finger number in slot 1.
            Assert.True(p.Edit());
            Controller.Reload();
            Assert.Equal(5, ((FingerPrivilegeInfo)Cache.Employees.Values.Single()).fingerIDs[1].fingerId);

            Assert.Equal((byte)FingerHolderType.FH_USER, Controller.Reader<FingerResult>(new ReadFingerID(), () => device.Finger(5)).holdBy);
            // The lookup returns the person's name joined with the label for slot 1, the left
            // index finger.
            Assert.Equal("张三的左手食指", new EmployeeManagement().getEmployeeByFingerId(5));
            Assert.Equal((byte)FingerHolderType.FH_DEVICE, Controller.Reader<FingerResult>(new ReadFingerID(), () => device.Finger(Controller.PrivilegePrint)).holdBy);

            // RecordFingerViewModel.doDelete
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new DeleteFingerID(5)));
            // After DeleteFingerID the same finger reads as held by no one again.
            Assert.Equal((byte)FingerHolderType.FH_NULL, Controller.Reader<FingerResult>(new ReadFingerID(), () => device.Finger(5)).holdBy);
        }

        [Fact]
        public void ComboTemplateWriteCheckReadDelete()
        {
            var device = Controller.Login("combo");
            var p = (ComboPrivilegeInfo)AddPerson("张三", 10001);
            // ComboRecordFingerViewModel: capture, then the template blocks into the person's cache
            FingerResult capture = Controller.Reader<FingerResult>(new ReadFingerID(), () => device.Finger(7));
            Assert.Equal((byte)FingerHolderType.FH_NULL, capture.holdBy);
            // Reading the blocks right after capture gets the captured template.
            byte[] template = ReadTemplate();
            p.fingerIDs[0].fingerId = p.fingerIDs[0].FingerAssignInt;
            p.cacheFingerData.Add(p.fingerIDs[0].FingerAssignInt, template);
            Assert.True(p.Edit());
            // Edit saves the person's record; the template itself only reaches the controller
            // through the block writes.
            WriteTemplate(p, 1, p.cacheFingerData[1]);
            Controller.Reload();
            Assert.True(((ComboPrivilegeInfo)Cache.Employees[p.personId]).fingerIDs[0].bAssign);

            // MainViewModel.doSaveComboData: check, then read the blocks
            Assert.Equal(CmdAck.NoneFinger, Controller.Send<CmdAck>(new CheckFingerData(2, p.personId)));
            // A successful check also selects that template, so the next ReadTemplate returns it.
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new CheckFingerData(1, p.personId)));
            Assert.Equal(template, ReadTemplate());
            Assert.Equal((byte)FingerHolderType.FH_USER, Controller.Reader<FingerResult>(new ReadFingerID(), () => device.Finger(7)).holdBy);

            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new DeleteComboFingerID(1, p.personId)));
            // After DeleteComboFingerID the same slot reports no finger.
            Assert.Equal(CmdAck.NoneFinger, Controller.Send<CmdAck>(new CheckFingerData(1, p.personId)));
        }

        [Theory]
        [InlineData("ic")]
        [InlineData("combo")]
        public void RightsDataFileSavedAndDownloadedIntoAWipedController(string kind)
        {
            Controller.Login(kind);
            List<PrivilegeInfo> people = Enumerable.Range(1, 2).Select(i => AddPerson("成员" + i, 10000u + (uint)i, false)).ToList();
            TimeGroup tg = new TimeGroupManagement().GenerateDataInfo();
            Assert.True(tg.Add());
            PrivilegeGroup group = (kind == "combo" ? new ComboPriGroupManagement() : new PriGroupManagement()).GenerateDataInfo();
            group.EmployeeList.AddRange(people);
            group.timeGroup = tg.sid;
            Assert.True(group.Add());
            Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new WritePublicPassword("1357")));
            // A known 512-byte pattern; i * 7 wraps in the byte cast, so byte 37 is 259 - 256 = 3.
            byte[] template = Enumerable.Range(0, 512).Select(i => (byte)(i * 7)).ToArray();
            if (kind == "combo")
            {
                NCardInfo nCard = Cache.nCard.Clone<NCardInfo>();
                nCard.person = (ComboPrivilegeInfo)people[0];
                nCard.personList = new List<ComboPrivilegeInfo> { (ComboPrivilegeInfo)people[1] };
                // Combination mode 2 is stored with the N+1 record and checked after the download.
                nCard.nCard = 2;
                Assert.True(nCard.Edit());
                NCardGroupInfo any = new NGroupManagement().GenerateDataInfo();
                any.personList.AddRange(people.Cast<ComboPrivilegeInfo>());
                Assert.True(any.Add());
                // The template goes into slot 3 of member 1 so the save loop below has one finger
                // to find.
                WriteTemplate((ComboPrivilegeInfo)people[0], 3, template);
            }
            Controller.Reload();

            // MainViewModel.doSaveData / doSaveComboData
            SaveDataCollection saved = new SaveDataCollection();
            if (kind == "combo")
            {
                var combo = new ComboSaveDataCollection { fingerList = new List<FingerData>(), nCard = Cache.nCard, ncardGroupList = Cache.nGroupList };
                foreach (ComboPrivilegeInfo info in Cache.Employees.Values)
                {
                    // Slots 1 to 10 are tried for each person; only those where the check succeeds
                    // are read, since the check selects the template for ReadTemplate.
                    for (byte i = 1; i < 11; i++)
                    {
                        if (Controller.Send<CmdAck>(new CheckFingerData(i, info.personId)) == CmdAck.Success)
                        {
                            combo.fingerList.Add(new FingerData { fingerId = i, personId = info.personId, data = ReadTemplate() });
                        }
                    }
                }
                // The combo collection replaces the plain one, so the fields set below land on it.
                saved = combo;
            }
            // readPublicPassword fetches the public password from the controller into the
            // collection.
            saved.readPublicPassword();
            saved.Employees = Cache.Employees;
            saved.PriGroupList = Cache.PriGroupList;
            saved.TimeGroupList = Cache.TimeGroupList;
            string path = Path.GetTempFileName();
            var serializer = new SerializObject();
            Assert.True(serializer.Serialize(path, saved));

            // MainViewModel.doDownloadData / downloadAll, into a new controller holding other data
            Controller.Login(kind);
            PrivilegeInfo stray = new EmployeeManagement().GenerateDataInfo();
            stray.Name = "旧人员";
            stray.CardId = 20001;
            // The stray person and stray group have data the saved file does not contain; the
            // asserts below show the download removes them.
            stray.Sid = 50;
            Assert.True(stray.Add());
            if (kind == "combo")
            {
                NCardGroupInfo strayGroup = new NGroupManagement().GenerateDataInfo();
                strayGroup.sid = 5;
                strayGroup.personList.Add((ComboPrivilegeInfo)stray);
                Assert.True(strayGroup.Add());
            }
            // The file is read back as the same type it was saved as, so the combo fields come
            // back too.
            SaveDataCollection file = kind == "combo" ? serializer.DeSerialize<ComboSaveDataCollection>(path) : serializer.DeSerialize<SaveDataCollection>(path);
            File.Delete(path);
            // downloadData writes everything in the file to the new controller.
            Assert.True(file.downloadData());
            Controller.Reload();

            // Only the two saved cards remain; the stray card 20001 is gone.
            Assert.Equal(new[] { 10001u, 10002u }, Cards(Cache.Employees.Values));
            Assert.True(Cache.TimeGroupList[tg.sid].Compare(tg));
            Assert.Equal(new[] { 10001u, 10002u }, Cards(Cache.PriGroupList.Single().EmployeeList));
            // The group keeps its link to the downloaded time group by sid.
            Assert.Equal(tg.sid, Cache.PriGroupList.Single().timeGroup);
            Assert.Equal("1357", Controller.Send<string>(new ReadPublicPassword()));
            if (kind == "combo")
            {
                Assert.Equal(2, Cache.nCard.nCard);
                Assert.Equal(10001u, Cache.nCard.person.CardId);
                Assert.Equal(new[] { 10002u }, Cards(Cache.nCard.personList));
                Assert.Equal(new[] { 10001u, 10002u }, Cards(Cache.nGroupList.Single().personList));
                byte personId = ((ComboPrivilegeInfo)Cache.Employees.Values.Single(p => p.CardId == 10001)).personId;
                // The check selects the downloaded template in slot 3 so the next read returns it.
                Assert.Equal(CmdAck.Success, Controller.Send<CmdAck>(new CheckFingerData(3, personId)));
                // The downloaded template matches the byte pattern written before the save.
                Assert.Equal(template, ReadTemplate());
            }
        }
    }
}
