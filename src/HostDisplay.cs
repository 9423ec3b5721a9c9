/*
 * Acts as the host display for the simulator core. Frame updates are passed on to
 * SendScreenUpdateEvent, with the numeric screen index turned into a ScreenClsid.
 * GetDisplayParameters answers with the stored size and a prefix of four fixed orientations.
 * SetScreenProperty replaces that size; until it is called, the defaults of 10 by 50 are reported.
 */
using System;
using System.Collections.Generic;
using SimTargetManagement.Core;

namespace SimTargetExecutor
{
    [CLSID(0x22222232)]
    public class HostDisplay : IHostDisplay
    {
        #region Life Cycle

        /// <summary>
        /// Receives every frame passed to Update; with no subscriber, the frame is dropped.
        /// </summary>
        public event SendScreenUpdate SendScreenUpdateEvent;

        private int _screenWidth = 10;      //  les valeurs par défaut sont bidon mais on n'est en mode écran externe il ne faut pas avoir de message d'erreur "simifhostdisplay ecran size..."
        private int _screenHeight = 50;
        /// <summary>
        /// Fixed orientations in degrees, filled by the constructor as 0, 90, 180, 270;
        /// GetDisplayParameters copies a prefix of this list.
        /// </summary>
        private List<int> _orientation = new List<int>();
        public HostDisplay()
        {
            _orientation.Add(0);
            _orientation.Add(90);
            _orientation.Add(180);
            _orientation.Add(270);
        }

        #endregion

        #region IHostDisplay Members

        public int Update(byte[] buf, int width, int height, int format, int pitch, int rotation, int screen)
        {
            OnSendScreenUpdateEvent(buf, width, height, format, pitch, rotation, screen);
            return 0;
        }

        /// <summary>
        /// Returns 0 whether or not an orientations array is supplied; a null array only skips the
        /// copy.
        /// </summary>
        public int GetDisplayParameters(ref int width, ref int height, ref int[] orientations, int orientationsLen)
        {
            width = _screenWidth;
            height = _screenHeight;
            if (orientations != null)
            {
                // Copies only as many entries as the caller asked for, its array holds and this
                // list has. Example: orientationsLen 2 with a 4-slot array yields {0, 90} and
                // leaves slots 2 and 3 untouched.
                int count = Math.Min(Math.Min(orientationsLen, orientations.Length), _orientation.Count);
                for (int i = 0; i < count; i++)
                {
                    orientations[i] = _orientation[i];
                }
            }
            return 0;
        }

        #endregion

        public void SetScreenProperty(int width, int height)
        {
            _screenWidth = width;
            _screenHeight = height;
        }
        #region OnDefaultScreenUpdateEvent Event
        private void OnSendScreenUpdateEvent(byte[] bitMap, int width, int height, int format, int pitch, int rotation, int screen)
        {
            if (SendScreenUpdateEvent != null)
            {
                ScreenClsid screenId = ScreenClsid.CLSID_DefaultScreen;

                // Screens 2, 3 and 4 get their own identifiers; 1 and every other value fall back
                // to the default screen.
                switch (screen)
                {
                    case 2:
                        screenId = ScreenClsid.CLSID_AlternateScreen;
                        break;
                    case 3:
                        screenId = ScreenClsid.CLSID_SideScreen;
                        break;
                    case 4:
                        screenId = ScreenClsid.CLSID_CustomScreen;
                        break;
                }
                SendScreenUpdateEvent(bitMap, width, height, format, pitch, rotation, screenId);
            }
        }
        #endregion
    }
}
