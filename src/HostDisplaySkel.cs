/*
 * Unpacks remote calls addressed to a host display and dispatches them by method id to the wrapped
 * IHostDisplay. An update call reads an image from input buffer 0 and a parameter block of 32-bit
 * integers from input buffer 1, then passes them to Update. A display-parameters call reads the
 * requested orientation count, asks GetDisplayParameters, and writes size, count and orientations
 * into output buffer 0. Each input buffer is first sized with a zero-length GetInBuf call and then
 * read into an array of that size. Bad input and unknown method ids return -1.
 */
using System;
using System.Diagnostics;
using SimTargetManagement.Core;

namespace SimTargetExecutor
{
    public class HostDisplaySkel : ISkel
    {
        #region Invoke
        private const uint IHOSTDISPLAY_METHOD_UPDATE = 0x00000001;
        private const uint IHOSTDISPLAY_METHOD_GETDISPLAYPARAMETERS = 0x00000002;
        /// <summary>
        /// Upper bound on orientations returned, matching the four entries HostDisplay holds.
        /// </summary>
        private const int MAX_ORIENTATIONS = 4;

        IHostDisplay _iHostDisplay;

        public HostDisplaySkel(IHostDisplay hostDisplay)
        {
            _iHostDisplay = hostDisplay;
        }

        public int ISkel_Invoke(RemoteCall remoteCall)
        {
            int ret ;

            switch (remoteCall.GetMethodId())
            {
                case IHOSTDISPLAY_METHOD_UPDATE:
                    
                    int bufsize = 0;
                    int LoadedBufferSize = 0;
                    byte[] buf = null, parameterBuf = null;

                    // Called with a null array and length zero so that bufsize reports the image
                    // size; the second call below reads the data.
                    remoteCall.GetInBuf(0, 0, ref buf, 0, ref bufsize);
                    if (bufsize > 0)
                    {
                        LoadedBufferSize = bufsize;
                        try
                        {
                            buf = new byte[bufsize];
                        }
                        catch (System.OutOfMemoryException me)
                        {
                            // An image too large to allocate ends the call with -1 through ret.
                            Trace.WriteLine("HostDisplay 更新异常: " + me.Message);
                            ret = -1;
                            break;
                        }
                        remoteCall.GetInBuf(0, 0, ref buf, LoadedBufferSize, ref bufsize);
                    }

                    // bufsize is reused here, so it now describes the parameter buffer, not the
                    // image.
                    remoteCall.GetInBuf(1, 0, ref parameterBuf, 0, ref bufsize);
                    if (bufsize > 0)
                    {
                        LoadedBufferSize = bufsize;
                        parameterBuf = new byte[bufsize];
                        remoteCall.GetInBuf(1, 0, ref parameterBuf, LoadedBufferSize, ref bufsize);
                    }

                    // The five mandatory fields need 20 bytes; a missing or shorter block fails
                    // the call.
                    if (parameterBuf == null || parameterBuf.Length < 20)
                    {
                        return -1;
                    }

                    // Layout: width at 0, height at 4, format at 8, pitch at 12, rotation at 16,
                    // each in machine byte order.
                    int width = BitConverter.ToInt32(parameterBuf, 0);
                    int height = BitConverter.ToInt32(parameterBuf, 4);
                    int format = BitConverter.ToInt32(parameterBuf, 8);
                    int pitch = BitConverter.ToInt32(parameterBuf, 12);
                    int rotation = BitConverter.ToInt32(parameterBuf, 16);
                    // The screen field at offset 20 is optional; a 20-byte block leaves screen 1,
                    // which HostDisplay maps to the default screen.
                    int screen = 1;
                    if (LoadedBufferSize >= 24 && parameterBuf.Length >= 24)
                    {
                        screen = BitConverter.ToInt32(parameterBuf, 20);
                    }
                    // Parameters without image data succeed without calling Update.
                    if (buf == null)
                    {
                        return 0;
                    }
                    return _iHostDisplay.Update(buf, width, height, format, pitch, rotation, screen);

                case IHOSTDISPLAY_METHOD_GETDISPLAYPARAMETERS:
                    // The call needs at least one input buffer for the request and one output
                    // buffer for the answer.
                    if (1 > remoteCall.NumInPutBuffers || 1 > remoteCall.NumOutputBuffers)
                        return -1;
                
                    int outbufsize = 0;
                    int outLoadedBufferSize = 0;
                    byte[] outbuf = null;
                    remoteCall.GetInBuf(0, 0, ref outbuf, 0, ref outbufsize);
                    int orientationLength = 0;

                    if (outbufsize > 0)
                    {
                        outLoadedBufferSize = outbufsize;
                        outbuf = new byte[outbufsize];
                        remoteCall.GetInBuf(0, 0, ref outbuf, outLoadedBufferSize, ref outbufsize);
                        if (outbuf == null || outbuf.Length < 4)
                            return -1;
                        // The first four input bytes hold the number of orientations requested; an
                        // empty input buffer leaves it at 0.
                        orientationLength = BitConverter.ToInt32(outbuf, 0);
                    }
                    if (orientationLength < 0)
                        return -1;
                    // Requests above four are cut to four. Example: a request of 6 returns 4
                    // orientations, filling 12 + 4 * 4 = 28 output bytes.
                    if (orientationLength > MAX_ORIENTATIONS)
                        orientationLength = MAX_ORIENTATIONS;
                    //inputdata
                    int w = 0, h = 0;
                    int[] ors = new int[orientationLength];
                    _iHostDisplay.GetDisplayParameters(ref w, ref h, ref ors, orientationLength);
                    //outputdata
                    remoteCall.PutBuffer(0, 0, BitConverter.GetBytes(w), 4, ref outbufsize);
                    remoteCall.PutBuffer(0, 4, BitConverter.GetBytes(h), 4, ref outbufsize);
                    remoteCall.PutBuffer(0, 8, BitConverter.GetBytes(orientationLength), 4, ref outbufsize);
                    for (int i = 0; i < orientationLength;i++ )
                    {
                        remoteCall.PutBuffer(0, i * 4 + 12, BitConverter.GetBytes(ors[i]), 4, ref outbufsize);
                    }
                  
                    return 0;

                default:
                    return -1;
            }
            return ret;
        }

        #endregion
    }
}
