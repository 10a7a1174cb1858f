using System;
using System.Collections.Generic;
using BMNet;
using Xunit;

namespace Tests.Packets
{
    public class PurePacketTests
    {
        [Fact]
        public void GameUserDataReadsBackThroughNoodleSerialize()
        {
            string text = Com.Noodle.Util.Serialize<MyPacket.GameUserData>(new MyPacket.GameUserData { user_sn = 1234567890123L, character_sn = 42L });
            MyPacket.GameUserData back = Com.Noodle.Util.Deserialize<MyPacket.GameUserData>(text);
            Assert.Equal(1234567890123L, back.user_sn);
            Assert.Equal(42L, back.character_sn);
        }

        [Fact]
        public void RequestAndResponseComeBackWhole()
        {
            Req_Login req = new Req_Login { device_type = (byte)BMNet.DeviceType.ANDROID, device_uid = "dev-1", sns_sn = "", sns_type = (byte)SnsType.NONE, sns_user_name = "" };
            // WebController's queue hands requests back as object: the id still comes from the packet's class.
            PurePacket sent = PurePacket.Deserialize(PurePacket.Create<object>(req).Serialize());
            Assert.Equal((int)PACKET_ID.Req_Login, sent.pid);
            Req_Login got = sent.GetPacket<Req_Login>();
            Assert.Equal("dev-1", got.device_uid);
            Assert.Equal((byte)BMNet.DeviceType.ANDROID, got.device_type);

            Res_Login res = new Res_Login { user_sn = 7, character_sn = 9, user_id = "u7", cash = 30, strore_key = "key", is_today_first_login = true };
            res.character_data = new CharacterData { character_sn = 9, character_name = "Hero", character_exp = 5000000000L, character_gold = 100, bp_hide_end_date = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
            res.character_data.wear_item.Add(new WearItemData { inven_sn = 11, item_index = 1001, item_type = (int)ItemType.Blade, item_socket2 = 5 });
            res.my_rank_data = new RankData { rank = 3, rank_point = 250 };
            res.achievement_list.Add(new MyAchievementData { index = 4, grade = 2, count = 17, completed = true });

            PurePacket back = PurePacket.Deserialize(PurePacket.Create(res).Serialize());
            Assert.Equal((int)PACKET_ID.Res_Login, back.pid);
            Assert.Equal(0, back.GetPacket<ResponseBase>().error_code);
            Res_Login r = back.GetPacket<Res_Login>();
            Assert.Equal(7, r.user_sn);
            Assert.Equal("Hero", r.character_data.character_name);
            Assert.Equal(5000000000L, r.character_data.character_exp);
            Assert.Equal(res.character_data.bp_hide_end_date, r.character_data.bp_hide_end_date);
            Assert.Equal(5, r.character_data.wear_item[0].item_socket2);
            Assert.Equal(250, r.my_rank_data.rank_point);
            Assert.True(r.achievement_list[0].completed);
            Assert.True(r.is_today_first_login);
        }

        [Fact]
        public void ResponseWithErrorCodeKeepsIt()
        {
            Res_UseConsumable res = new Res_UseConsumable { error_code = (int)SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT, return_type = (int)ItemType.Buff };
            PurePacket back = PurePacket.Deserialize(PurePacket.Create(res).Serialize());
            Assert.Equal((int)SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT, back.GetPacket<ResponseBase>().error_code);
            Assert.Equal((int)ItemType.Buff, back.GetPacket<Res_UseConsumable>().return_type);
        }

        [Fact]
        public void WireFormatIsPidAndPacket()
        {
            string text = PurePacket.Create(new Req_ItemSell { inven_sn = 5, item_index = 300001, sell_count = 2 }).Serialize();
            Assert.Equal("{\"pid\":80213,\"packet\":{\"inven_sn\":5,\"item_index\":300001,\"sell_count\":2}}", text);
        }

        [Fact]
        public void EmptyBodyIsNoPacketAndUnknownClassHasNoId()
        {
            Assert.Null(PurePacket.Deserialize(""));
            Assert.Throws<ArgumentException>(() => PurePacket.Create(new List<int>()));
            Assert.ThrowsAny<Exception>(() => PurePacket.Deserialize("<html>502</html>"));
        }
    }
}
