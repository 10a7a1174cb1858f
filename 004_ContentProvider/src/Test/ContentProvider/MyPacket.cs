/*
 * Holds two 64-bit integer fields in a serializable class with an empty public constructor.
 */
using System;
using Noodle.Collections;
using Noodle.CodeDom.Serialization;

using Packet;

namespace MyPacket
{
    [Serializable]
    public class GameUserData
    {
        public Int64 user_sn;
        public Int64 character_sn;

        public GameUserData()
        {
        }
    }
}
