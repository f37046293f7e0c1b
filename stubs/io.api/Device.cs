// Stand-in for the device classes of io.api (coin and bill acceptors, token acceptor, card reader, hopper):
// their commands go to the in-process board (MCU.cs).
using System.Reflection;
using static System.Reflection.MethodBase;

namespace io.api
{
    public class Device
    {
        internal MCU Board;

        internal Device(PartType part)
        {
            Part = part;
        }

        public PartType Part { get; }
        public bool Enabled { get; internal set; }
        public string Version { get; internal set; } = "1.0.0";
        public string ProductNumber => GetType().Name;

        public void Enable()
        {
            Cmd(GetCurrentMethod());
            Enabled = Board?.Port != null;
        }

        public void Disable()
        {
            Cmd(GetCurrentMethod());
            Enabled = false;
        }

        public void CheckVersion()
        {
            Cmd(GetCurrentMethod());
            if (this is L70)
                Board?.Raise("109", MCU.Data("firmware", Version));
        }

        protected void Cmd(MethodBase method) => Board?.Send(this + "." + method.Name + "()", method);

        public override string ToString() => GetType().Name;
    }

    public class UCA : Device
    {
        public enum Vender
        {
            Tranysis,
        }

        public UCA(Currency currency, Vender vender) : base(PartType.COIN_ACCEPTOR)
        {
            Protocal = vender;
        }

        public Vender Protocal { get; }
    }

    public class L70 : Device
    {
        public L70(Currency currency) : base(PartType.BILL_ACCEPTOR) { }
    }

    public class TW131 : Device
    {
        public TW131() : base(PartType.TOKEN_ACCEPTOR) { }
    }

    public class TX200 : Device
    {
        public TX200() : base(PartType.CARD_READER) { }
    }

    public class TokenOUT : Device
    {
        internal TokenOUT() : base(PartType.HOPPER) { }

        public uint TokenAccumulation { get; internal set; }

        public void CheckOut() => Cmd(GetCurrentMethod());

        public void CheckLeak()
        {
            Cmd(GetCurrentMethod());
            Board?.Raise("129", MCU.Data("leak_count", Board.Leak));
        }
    }

    public class Hopper : TokenOUT
    {
    }
}
