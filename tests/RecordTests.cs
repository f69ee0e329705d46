/*
 * Tests that each record type writes a frame its own parser can read back. The parsers resolve
 * group members through the shared CacheManagement singleton, so those tests clear it before and
 * after. The BCD, date and password packing helpers are pinned to exact bytes. Requests are built
 * with a 0xA5 head, and the Reply helper builds 0x5A-headed replies that handleResult accepts,
 * ignores or rejects. ServerType.deviceType is also global, so the test that changes it restores
 * it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalteTia.DataInfo;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.Tests
{
    /// <summary>
    /// The record rules the jobs rest on: each record's frame read back by its own parser, the
    /// time-group checks, the packing helpers and the reply framing.
    /// </summary>
    [Collection("Controller")]
    public class RecordTests
    {
        private static readonly DateTime Expire = new DateTime(2030, 12, 31, 23, 59, 58);

        /// <summary>
        /// Builds a reply frame of the form 0x5A, length, type, payload, checksum. The length byte
        /// counts the type plus the payload. The checksum is the byte sum of everything before it,
        /// wrapping at 256. For example, type 0x82 with payload {1} gives 5A 02 82 01 DF, since
        /// 0x5A+0x02+0x82+0x01 = 0xDF.
        /// </summary>
        internal static byte[] Reply(byte type, byte[] payload)
        {
            // A null payload becomes an empty one, so a bare acknowledgement is four bytes long.
            payload = payload ?? new byte[0];
            byte[] frame = new byte[payload.Length + 4];
            frame[0] = 0x5A;
            frame[1] = (byte)(payload.Length + 1);
            frame[2] = type;
            Array.Copy(payload, 0, frame, 3, payload.Length);
            // The last byte starts at zero and adds up every other byte, so it must be the final
            // slot.
            for (int i = 0; i < frame.Length - 1; i++)
            {
                frame[frame.Length - 1] += frame[i];
            }
            return frame;
        }

        /// <summary>
        /// Clears all four cache collections, so that members resolved by one test never leak into
        /// another.
        /// </summary>
        private static void ResetCache()
        {
            CacheManagement.Instance.Employees.Clear();
            CacheManagement.Instance.TimeGroupList.Clear();
            CacheManagement.Instance.PriGroupList.Clear();
            CacheManagement.Instance.nGroupList.Clear();
        }

        /// <summary>
        /// Sets the fields that every person kind shares and returns the same instance typed as T,
        /// so the caller keeps access to subclass fields such as fingerIDs and personId.
        /// </summary>
        private static T Fill<T>(T info, byte sid, uint card, string name) where T : PrivilegeInfo
        {
            info.Sid = sid;
            info.CardId = card;
            info.Name = name;
            info.EmployeeID = 12345678;
            info.password = "1234";
            info.expireTime = Expire;
            info.timeGroup = 3;
            info.SingleCard = true;
            return info;
        }

        private static void AssertPerson(PrivilegeInfo expected, PrivilegeInfo actual)
        {
            // Sid is asserted on its own as well as through Compare.
            Assert.True(expected.Compare(actual));
            Assert.Equal(expected.Sid, actual.Sid);
        }

        [Fact]
        public void IcPersonFrameIsReadBack()
        {
            // The name mixes Han and Latin characters, so the frame's text encoding has to carry
            // both.
            var info = Fill(new PrivilegeInfo(), 7, 0x01020304, "张三 Li");
            info.generateFrameData();
            var back = new PrivilegeInfo();
            back.parseData(info.SrcData);
            AssertPerson(info, back);
            Assert.Equal(0x01020304u, back.CardId);
        }

        [Fact]
        public void FingerPersonFrameKeepsCardAndFingers()
        {
            var info = Fill(new FingerPrivilegeInfo(), 9, 200, "欧阳指纹人员Li");
            var blank = new FingerPrivilegeInfo();
            Assert.False(blank.haveFinger);
            // Parsing a zeroed 65-byte frame gives a full set of ten finger slots to copy into the
            // record before it is written.
            blank.parseData(new byte[65]);
            Array.Copy(blank.fingerIDs, info.fingerIDs, 10);
            // The slot at index 2 reads back with the LThumb3 assignment, so a finger's assignment
            // follows its slot position.
            info.fingerIDs[2].fingerId = 17;
            info.generateFrameData();
            var back = new FingerPrivilegeInfo();
            back.parseData(info.SrcData);
            AssertPerson(info, back);
            Assert.Equal(17, back.getFingerByFingerId(17).fingerId);
            Assert.Equal(FingerAssign.LThumb3, back.getFingerByFingerId(17).fingerAssign);
            Assert.True(back.haveFinger);
        }

        [Fact]
        public void ComboPersonFrameKeepsPersonIdCardAndFingerBits()
        {
            var info = Fill(new ComboPrivilegeInfo(), 4, 0xA0B0C0D0, "欧阳组合人员Li");
            info.personId = 4;
            var blank = new ComboPrivilegeInfo();
            blank.parseData(new byte[65]);
            Array.Copy(blank.fingerIDs, info.fingerIDs, 10);
            // Only the first and last slots are set, and the read-back array checks that the eight
            // slots between them stay 0 and that neither end moves.
            info.fingerIDs[0].fingerId = 1;
            info.fingerIDs[9].fingerId = 10;
            info.generateFrameData();
            var back = new ComboPrivilegeInfo();
            back.parseData(info.SrcData);
            AssertPerson(info, back);
            Assert.Equal(4, back.personId);
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0, 0, 10 }, back.fingerIDs.Select(f => f.fingerId).ToArray());
        }

        [Fact]
        public void TimeGroupFrameIsReadBack()
        {
            var day = new DateTime(2020, 1, 1);
            // Period 2 is left at its default, so the frame must carry an unused period between
            // two used ones.
            var tg = new TimeGroup
            {
                sid = 5,
                Starttime1 = day.AddHours(8),
                Endtime1 = day.AddHours(12).AddMinutes(30),
                Starttime3 = day.AddHours(13),
                Endtime3 = day.AddHours(23).AddMinutes(59).AddSeconds(59),
            };
            tg.generateFrameData();
            var back = new TimeGroup(tg.SrcData);
            Assert.True(tg.Compare(back));
            // Period 2 was never set, so it reads back as not valid. Group1Info formats a period
            // as HH:mm:ss-HH:mm:ss.
            Assert.False(back.Group2Valid);
            Assert.Equal("08:00:00-12:30:00", back.Group1Info);
        }

        /// <summary>
        /// Hours are added to one day, and a 0-0 pair is an unused period. The rows show that an
        /// all-zero group fails and that 8-12 followed by 12-18 passes, so a period may start
        /// exactly where the previous one ends. 11 after 12 fails as an overlap with the previous
        /// period, and 18-14 fails as start not before end. With period 2 unused, period 3 at 10-14
        /// is still checked against period 1's end at 12. 12-8 fails in period 1.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, 0, 0, 0, "没有时段是有效的")]
        [InlineData(8, 12, 12, 18, 0, 0, "")]
        [InlineData(8, 12, 11, 18, 0, 0, "时段2,起始时间小于前一段的结束时间")]
        [InlineData(8, 12, 18, 14, 0, 0, "时段2,起始时间大于或等于结束时间")]
        [InlineData(8, 12, 0, 0, 10, 14, "时段3,起始时间小于前一段的结束时间")]
        [InlineData(12, 8, 13, 14, 0, 0, "时段1,起始时间大于或等于结束时间")]
        public void TimeGroupValidation(int s1, int e1, int s2, int e2, int s3, int e3, string error)
        {
            var day = new DateTime(2020, 1, 1);
            var tg = new TimeGroup
            {
                sid = 0,
                Starttime1 = day.AddHours(s1), Endtime1 = day.AddHours(e1),
                Starttime2 = day.AddHours(s2), Endtime2 = day.AddHours(e2),
                Starttime3 = day.AddHours(s3), Endtime3 = day.AddHours(e3),
            };
            Assert.Equal(error, tg.CheckGroupValid());
        }

        [Fact]
        public void MultiCardGroupFrameResolvesMembersFromCache()
        {
            ResetCache();
            var a = Fill(new PrivilegeInfo(), 1, 1001, "甲");
            var b = Fill(new PrivilegeInfo(), 2, 1002, "乙");
            // Plain groups resolve members by card id, so the cache is keyed by CardId here.
            CacheManagement.Instance.Employees.Add(a.CardId, a);
            CacheManagement.Instance.Employees.Add(b.CardId, b);
            var group = new PrivilegeGroup { Sid = 3, timeGroup = 2 };
            group.EmployeeList.Add(a);
            group.EmployeeList.Add(b);
            group.generateFrameData();
            var back = new PrivilegeGroup(group.SrcData);
            Assert.True(group.Compare(back));
            Assert.Equal(new[] { a, b }, back.EmployeeList);
            // Parsing a group also registers it in each member's PriGroup list.
            Assert.Contains(back, a.PriGroup);
            ResetCache();
        }

        [Fact]
        public void ComboGroupsWriteAndReadPersonIds()
        {
            ResetCache();
            var people = Enumerable.Range(1, 3).Select(i =>
            {
                var p = Fill(new ComboPrivilegeInfo(), (byte)i, (uint)(5000 + i), "人" + i);
                p.personId = (byte)i;
                // Combo records are cached under personId rather than card id, because combo
                // groups resolve members by person id.
                CacheManagement.Instance.Employees.Add(p.personId, p);
                return p;
            }).ToList();

            var multi = new ComboPrivileGroup { Sid = 1 };
            multi.EmployeeList.AddRange(people.Take(2));
            multi.generateFrameData();
            Assert.Equal(new PrivilegeInfo[] { people[0], people[1] }, new ComboPrivileGroup(multi.SrcData).EmployeeList);

            // The group requires 2 cards out of the 3 listed people. Parsing it adds the group to
            // each member's nGruop list, which is checked on people[2].
            var any = new NCardGroupInfo { sid = 2, timeGroup = 1, CardsCount = 2 };
            any.personList.AddRange(people);
            any.generateFrameData();
            var anyBack = new NCardGroupInfo(any.SrcData);
            Assert.True(any.Compare(anyBack));
            Assert.Equal(people, anyBack.personList);
            Assert.Contains(anyBack, people[2].nGruop);

            // NCardInfo is constructed from a frame, so a 96-byte frame with its first byte set
            // seeds it before the object initializer overwrites its fields.
            var frame = new byte[96];
            frame[0] = 0xa7;
            var ncard = new NCardInfo(frame) { person = people[0], CardsCount = 3, nCard = 1, timeGroup = 4 };
            ncard.personList.AddRange(people.Skip(1));
            ncard.generateFrameData();
            var ncardBack = new NCardInfo(ncard.SrcData);
            Assert.True(ncard.Compare(ncardBack));
            // The main person comes back as the very instance held in the cache, not as a copy.
            Assert.Same(people[0], ncardBack.person);
            Assert.Equal(people.Skip(1), ncardBack.personList);
            ResetCache();
        }

        [Fact]
        public void DatesAreBcdAndMinValueIsBlank()
        {
            var data = new byte[6];
            CommonHandler.setDateTime(Expire, data);
            // The two-digit year, month, day, hour, minute and second are each stored as one BCD
            // byte, so 2030-12-31 23:59:58 becomes 30 12 31 23 59 58.
            Assert.Equal(new byte[] { 0x30, 0x12, 0x31, 0x23, 0x59, 0x58 }, data);
            Assert.Equal(Expire, CommonHandler.readDateTime(data));
            // DateTime.MinValue is the blank date: it is written as six 0xFF bytes and read back
            // as MinValue.
            CommonHandler.setDateTime(DateTime.MinValue, data);
            Assert.All(data, b => Assert.Equal(0xff, b));
            Assert.Equal(DateTime.MinValue, CommonHandler.readDateTime(data));
            // A buffer shorter than six bytes also reads as MinValue.
            Assert.Equal(DateTime.MinValue, CommonHandler.readDateTime(new byte[5]));
        }

        /// <summary>
        /// Values up to 0x60 convert digit by digit. 0x61, and any byte with a nibble above 9 such
        /// as 0x1A, give 0.
        /// </summary>
        [Theory]
        [InlineData(0x59, 59)]
        [InlineData(0x60, 60)]
        [InlineData(0x61, 0)]
        [InlineData(0x1A, 0)]
        public void BcdToByte(byte bcd, byte value)
        {
            Assert.Equal(value, CommonHandler.BCDToByte(bcd));
        }

        [Fact]
        public void ByteToBcdStopsAtSixty()
        {
            Assert.Equal(0x37, CommonHandler.ByteToBCD(37));
            Assert.Equal(0x60, CommonHandler.ByteToBCD(60));
            // The encoder stops at 60, so 61 encodes as 0.
            Assert.Equal(0, CommonHandler.ByteToBCD(61));
        }

        /// <summary>
        /// Digits are packed two to a byte and the unused bytes are padded with 0xFF, up to eight
        /// digits in four bytes. The flagged reader expects a leading 0xA4 before the packed bytes.
        /// </summary>
        [Theory]
        [InlineData("", new byte[] { 0xff, 0xff, 0xff, 0xff })]
        [InlineData("1234", new byte[] { 0x12, 0x34, 0xff, 0xff })]
        [InlineData("12345678", new byte[] { 0x12, 0x34, 0x56, 0x78 })]
        public void PasswordPackingPadsWithF(string password, byte[] packed)
        {
            Assert.Equal(packed, CommonHandler.passwordTobyteArray(password));
            Assert.Equal(password, CommonHandler.byteArrayToPasswordWithNoflag(packed));
            Assert.Equal(password, CommonHandler.byteArrayToPassword(new byte[] { 0xa4 }.Concat(packed).ToArray()));
        }

        [Fact]
        public void PasswordReadWithoutFlagIsEmpty()
        {
            // The same packed digits behind a 0xA3 lead byte read as empty. A non-digit character
            // makes packing throw FormatException.
            Assert.Equal(string.Empty, CommonHandler.byteArrayToPassword(new byte[] { 0xa3, 0x12, 0x34, 0xff, 0xff }));
            Assert.Throws<FormatException>(() => CommonHandler.passwordTobyteArray("12x4"));
        }

        [Fact]
        public void RequestFrameHasHeadLengthTypeAndSum()
        {
            var frame = new ReadTimeGroup(7).generateFrameData();
            // A request is 0xA5, a length byte, the type, the arguments and a byte sum. The length
            // counts the type plus the arguments: 2 for ReadTimeGroup's type and slot, and 1 for
            // ReadVersion, whose sum is 0xA5+0x01+0x06 = 0xAC.
            Assert.Equal(new byte[] { 0xA5, 0x02, 0x03, 0x07, (byte)(0xA5 + 0x02 + 0x03 + 0x07) }, frame);
            Assert.Equal(new byte[] { 0xA5, 0x01, 0x06, 0xAC }, new ReadVersion().generateFrameData());
        }

        [Fact]
        public void ReplyChecks()
        {
            var ack = new DeleteAllEvent();
            ack.handleResult(Reply((byte)CmdAck.Success, null));
            Assert.Equal(CmdAck.Success, ack.resultData);

            // A wrong checksum, a request head of 0xA5 in place of 0x5A, and a wrong length byte
            // are each rejected with SysaniaExceptionNotExit.
            var bad = Reply((byte)CmdAck.Success, new byte[] { 1 });
            bad[bad.Length - 1]++;
            Assert.Throws<SysaniaCommon.SysaniaExceptionNotExit>(() => new DeleteAllEvent().handleResult(bad));
            var head = Reply((byte)CmdAck.Success, new byte[] { 1 });
            head[0] = 0xA5;
            Assert.Throws<SysaniaCommon.SysaniaExceptionNotExit>(() => new DeleteAllEvent().handleResult(head));
            var length = Reply((byte)CmdAck.Success, new byte[] { 1 });
            length[1] = 3;
            // Raising the length byte from 2 to 3 raises the byte sum by 1, so the checksum is
            // bumped to match. That way only the length mismatch causes the rejection.
            length[length.Length - 1]++;
            Assert.Throws<SysaniaCommon.SysaniaExceptionNotExit>(() => new DeleteAllEvent().handleResult(length));

            var tooShort = new DeleteAllEvent();
            // A three-byte frame is neither parsed nor rejected, and resultData stays null.
            tooShort.handleResult(new byte[] { 0x5A, 0x01, 0xA3 });
            Assert.Null(tooShort.resultData);
        }

        [Fact]
        public void TimeGroupReplyForAnotherSlotIsIgnored()
        {
            var tg = new TimeGroup { sid = 2, Starttime1 = DateTime.Today.AddHours(1), Endtime1 = DateTime.Today.AddHours(2) };
            tg.generateFrameData();
            var other = new ReadTimeGroup(3);
            // The reply carries time group 2, so a read for slot 3 leaves resultData null and a
            // read for slot 2 takes it.
            other.handleResult(Reply(0x82, tg.SrcData));
            Assert.Null(other.resultData);
            var same = new ReadTimeGroup(2);
            same.handleResult(Reply(0x82, tg.SrcData));
            Assert.True(tg.Compare((TimeGroup)same.resultData));
        }

        /// <summary>
        /// The same IC-written frame, read under each device kind, gives a different record type.
        /// The card comes back as 0x01020304 for IC, only its low byte 0x04 for FINGER and 0 for
        /// COMBO, while the name survives every time.
        /// </summary>
        [Theory]
        [InlineData(DeviceType.IC, typeof(PrivilegeInfo), 0x01020304u)]
        [InlineData(DeviceType.FINGER, typeof(FingerPrivilegeInfo), 0x04u)]
        [InlineData(DeviceType.COMBO, typeof(ComboPrivilegeInfo), 0u)]
        public void ReadPrivilegeParsesByDeviceKind(DeviceType kind, Type type, uint card)
        {
            // The device kind is a global setting, so it is restored in finally even when an
            // assertion fails.
            var saved = ServerType.deviceType;
            ServerType.deviceType = kind;
            try
            {
                var info = Fill(new PrivilegeInfo(), 6, 0x01020304, "王五");
                info.generateFrameData();
                var read = new ReadPrivilege(6);
                read.handleResult(Reply(0x81, info.SrcData));
                Assert.IsType(type, read.resultData);
                Assert.Equal(card, ((PrivilegeInfo)read.resultData).CardId);
                Assert.Equal("王五", ((PrivilegeInfo)read.resultData).Name);
            }
            finally
            {
                ServerType.deviceType = saved;
            }
        }
    }
}
