/*
 * STAND-IN for Windows' wininet.dll, of which QuaroDor.Common imports only
 * InternetGetConnectedState (C#: bool InternetGetConnectedState(out int conState, int reserved)).
 * It always answers "connected over a LAN": sets *flags to INTERNET_CONNECTION_LAN (0x02) and
 * returns TRUE (C# bool is marshalled as a 4-byte Win32 BOOL).
 */
#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *flags, int reserved)
{
    (void)reserved;
    if (flags) *flags = INTERNET_CONNECTION_LAN;
    return 1;
}
