/*
 * Declares one static, shared map from string keys to integer counts; the class has no instance
 * state or methods.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Collections.Generic;

internal class ConnectionRegistry
{
    internal static Dictionary<string, int> ClientCounts;
}
