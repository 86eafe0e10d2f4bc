using System;
using System.Text;
using WelraLix.Core;
using Microsoft.VisualBasic;

namespace WelraLix.MachineConnect.BUS
{
    /// <summary>
    /// Each read or write opens its own access session, registers with the heap manager, and shuts
    /// the session down before returning, so no handle outlives a call.
    /// </summary>
    public class Intouch
    {
        /// <summary>
        /// Set when PtAccInit returns a zero handle; nothing here ever clears it, so once true it
        /// stays true for the life of the instance.
        /// </summary>
        public bool ExitFlag;
        private int hWnd;
        private int xStorage;

        /// <summary>
        /// The window handle and storage value are passed to PtAccInit by the read methods only;
        /// the write methods ignore them and pass zeros.
        /// </summary>
        public Intouch(int _hWnd, int _xStorage)
        {
            hWnd = _hWnd;
            xStorage = _xStorage;
        }

        public int ReadInteger(string TagName)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;
            int containerId = 0;

            // The heap registration comes before PtAccInit in every method; nIndex receives the
            // notify message and is not used afterwards.
            PtaccModule.wwHeap_Register(0, ref nIndex);

            // The storage value is narrowed to a short to match the nExtra parameter of PtAccInit.
            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit((int)hWnd, LegacyTypeConverter.ToInt16(xStorage)));

            // Check if error
            if (iHandle == 0)
            {
                // A zero handle means no session was opened, so no tag is activated and nothing
                // needs shutting down.
                ExitFlag = true;
            }
            else
            {
            xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(LegacyTypeConverter.ToInt32(iHandle), TagName));
            containerId = LegacyTypeConverter.ToInt32(PtaccModule.PtAccReadI(LegacyTypeConverter.ToInt32(iHandle), LegacyTypeConverter.ToInt32(xHandle)));
            // Shutdown runs only on the success path because only then does a session exist to
            // close.
            iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
            }

            // Zero when no session was opened
            return containerId;
        }

        /// <summary>
        /// Returns the discrete value read, or zero when no session opens, like ReadInteger.
        /// </summary>
        public int ReadDiscrete(string TagName)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;
            int containerId = 0;

            // register our message with Wonderware heap manager
            PtaccModule.wwHeap_Register(0, ref nIndex);

            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(hWnd, LegacyTypeConverter.ToInt16(xStorage)));

            // Check if error
            if (iHandle == 0)
            {
                ExitFlag = true;
            }
            else
            {
                xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(LegacyTypeConverter.ToInt32(iHandle), TagName));
                containerId = LegacyTypeConverter.ToInt32(PtaccModule.PtAccReadD(LegacyTypeConverter.ToInt32(iHandle), LegacyTypeConverter.ToInt32(xHandle)));
                iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
            }

            // Zero when no session was opened
            return containerId;
        }

        /// <summary>
        /// Returns the value from PtAccReadR, or 0F when no session opens.
        /// </summary>
        public float ReadFloat(string TagName)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;
            float containerId = 0F;

            PtaccModule.wwHeap_Register(0, ref nIndex);

            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(hWnd, LegacyTypeConverter.ToInt16(xStorage)));
            // Check if error
            if (iHandle == 0)
            {
                ExitFlag = true;
            }
            else
            {
                xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(iHandle, TagName));
                containerId = Convert.ToSingle(PtaccModule.PtAccReadR(iHandle, xHandle));
                iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
            }

            return containerId;
        }

        /// <summary>
        /// Returns the double from PtAccReadA, or 0D when no session opens.
        /// </summary>
        public double ReadDIF(string TagName)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;
            double containerId = 0D;

            // register our message with Wonderware heap manager
            PtaccModule.wwHeap_Register(0, ref nIndex);

            // Establish a connection to DBMS
            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit((int)hWnd, LegacyTypeConverter.ToInt16(xStorage)));
            // Check for error
            if (iHandle == 0)
            {
                ExitFlag = true;
            }
            else
            {
                xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(LegacyTypeConverter.ToInt32(iHandle), TagName));
                // Read from a single DBMS item
                containerId = Convert.ToDouble(PtaccModule.PtAccReadA(LegacyTypeConverter.ToInt32(iHandle), LegacyTypeConverter.ToInt32(xHandle)));
                iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
            }

            return containerId;
        }

        /// <summary>
        /// Returns the text read, trimmed, or null when the session fails to open.
        /// </summary>
        public string ReadString(string strTagName, int intStringLength)
        {
            int iHandle = 0;
            int xHandle = 0;
            // The buffer has room for intStringLength characters; a negative length throws.
            StringBuilder strData = new StringBuilder(intStringLength);
            string result = null;
            short nIndex = 0;
            int iAck = 0;

            PtaccModule.wwHeap_Register(0, ref nIndex);

            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(hWnd, LegacyTypeConverter.ToInt16(xStorage)));
            if (iHandle == 0)
            {
                ExitFlag = true;
            }
            else
            {
                xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(iHandle, strTagName));
                Convert.ToString(PtaccModule.PtAccReadM(iHandle, xHandle, strData, intStringLength));
                result = strData.ToString().Trim();
                iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
            }

            return result;
        }


        /// <summary>
        /// Writes open the session with PtAccInit(0, 0) rather than the stored hWnd and xStorage.
        /// </summary>
        public void WriteInteger(string TagName, int Value)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;

            PtaccModule.wwHeap_Register(0, ref nIndex);

            //Establish a connection to DBMS
            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(0, 0));
            //Check for error
            if (iHandle == 0)
            {
                ExitFlag = true;
                // Returning early skips activation, the write and shutdown, since no session was
                // opened.
                return;
            }
            xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(iHandle, TagName));
            //Wonderware InTouch PtAccWriteI wants an int not a string
            PtaccModule.PtAccWriteI(iHandle, xHandle, Value);
            iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
        }

        public void WriteDiscrete(string TagName, int Value)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;

            PtaccModule.wwHeap_Register(0, ref nIndex);

            //Establish a connection to DBMS
            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(0, 0));
            //Check for error
            if (iHandle == 0)
            {
                ExitFlag = true;
                return;
            }
            xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(iHandle, TagName));
            //Wonderware InTouch PtAccWriteD wants an int not a string
            PtaccModule.PtAccWriteD(iHandle, xHandle, LegacyTypeConverter.ToInt16(Value));
            iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
        }

        public void WriteFloat(string TagName, float Value)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;

            PtaccModule.wwHeap_Register(0, ref nIndex);

            //Establish a connection to DBMS
            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(0, 0));
            //Check for error
            if (iHandle == 0)
            {
                ExitFlag = true;
                return;
            }
            xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(iHandle, TagName));
            //Wonderware InTouch PtAccWriteR wants a float not a string
            PtaccModule.PtAccWriteR(iHandle, xHandle, Value);
            iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
        }

        public void WriteDIF(string TagName, double Value)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;

            PtaccModule.wwHeap_Register(0, ref nIndex);

            //Establish a connection to DBMS
            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(0, 0));
            //Check for error
            if (iHandle == 0)
            {
                ExitFlag = true;
                return;
            }
            xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(iHandle, TagName));
            //Wonderware InTouch PtAccWriteA wants a Double not a string
            PtaccModule.PtAccWriteA(iHandle, xHandle, Value);
            iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
        }

        public void WriteString(string TagName, string Value)
        {
            int iHandle = 0;
            int xHandle = 0;
            short nIndex = 0;
            int iAck = 0;

            //register our message with Wonderware heap manager
            PtaccModule.wwHeap_Register(0, ref nIndex);

            //Establish a connection to DBMS
            iHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccInit(0, 0));
            //Check for error
            if (iHandle == 0)
            {
                ExitFlag = true;
                return;
            }
            xHandle = LegacyTypeConverter.ToInt32(PtaccModule.PtAccActivate(iHandle, TagName));
            //Wonderware InTouch PtAccWriteM works only with Strings
            PtaccModule.PtAccWriteM(iHandle, xHandle, Value);
            iAck = LegacyTypeConverter.ToInt32(PtaccModule.PtAccShutdown(iHandle));
        }
    }
}
