// Stand-in for the types of the IO board library io.api (the maker's DLL): names and values as the ATM uses them.
using System;
using System.Collections.Generic;

namespace io.api
{
    public static class ioAction
    {
        public static class Board
        {
            public const string API000 = "000", API001 = "001", API003 = "003", API009 = "009", API096 = "096", API097 = "097", API098 = "098";
        }

        public static class Coin
        {
            public const string API100 = "100", API110 = "110";
        }

        public static class Bill
        {
            public const string API101 = "101", API102 = "102", API103 = "103", API104 = "104", API105 = "105", API106 = "106", API107 = "107", API108 = "108", API109 = "109";
        }

        public static class Token
        {
            public const string API120 = "120", API121 = "121", API124 = "124", API125 = "125", API129 = "129", API130 = "130";
        }

        public static class Card
        {
            public const string API140 = "140", API141 = "141", API142 = "142", API143 = "143", API144 = "144";
        }
    }

    public class JsonReply
    {
        public string action { get; set; }
        public Dictionary<string, string> data { get; set; }
    }

    public static class ioComponent
    {
        // outputs in the low byte; switches from bit 8 (SW1..)
        [Flags]
        public enum Flag
        {
            LED = 1 << 0,
            SERVICE = 1 << 1,
            COIN_SYSTEM = 1 << 2,
            TOKEN_ACCEPT = 1 << 3,
            COVER_UPPER = 1 << 8,
            COVER_LOWER = 1 << 9,
            BILL_DOOR = 1 << 10,
            COIN_OUT_DOOR = 1 << 11,
            NO_KEY = 1 << 12,
            BUTTON = 1 << 13,
            KEY_SW = 1 << 14,
        }
    }

    public enum bItemControl
    {
        Item_IOBoard,
    }

    public enum Currency
    {
        TWD, U, P, TRY_2005,
    }

    public enum ProductType
    {
        Standard, ATM2_0, FULLFUNC,
    }

    public enum DeviceID
    {
        Flat100A, Hopper, Note, CoinHopper,
    }

    // values: the ATM's event type / 100
    public enum PartType
    {
        SWITCH = 0,
        SMART_HOPPER = 1,
        MACHINE = 2,
        ATM_MAIN_BOARD = 3,
        IO_BOARD = 4,
        CPU = 5,
        HDD = 6,
        BILL_ACCEPTOR = 10,
        COIN_ACCEPTOR = 11,
        CARD_READER = 12,
        MITEREN_APP = 16,
        NDE = 17,
        NDR = 18,
        ATM_MACHINE = 19,
        TOKEN_ACCEPTOR = 20,
        HOPPER = 22,
        CAMERA = 23,
    }

    public static class Printer
    {
        public enum PaperStatus
        {
            ON, OUT, OFFLINE,
        }
    }

    public static class Cashbox
    {
    }
}
