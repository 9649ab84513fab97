/*
 * Holds one network adapter's IP, DNS, WINS, IPX and TCP settings as public fields and renders
 * them as a plain-text block for logging or display. Nothing in the class fills the fields, so
 * callers must assign them before calling ToString. ToString writes one "Name:value" line per
 * scalar field, ending each line with "\n", and writes one line per element for array fields,
 * repeating the same label. Null or empty arrays add no lines, so the output can have a different
 * number of lines for adapters with different settings.
 */
using System.Text;
using System.Management;

namespace Garbenia.EAC.Utilities
{
    /// <summary>
    /// <b>Description:</b><br>
    /// Holds the properties of an IP network adapter and formats them as text
    /// </summary>

    public class NetworkAdapter
    {

        #region Fields
        /// <summary>
        /// Fields are public and have no validation, so any caller can change them, and ToString
        /// reads whatever they hold at that moment. Unset booleans print as "False" and unset
        /// numbers print as "0".
        /// </summary>
        public bool ArpAlwaysSourceRoute;
        public bool ArpUseEtherSNAP;
        public string Caption;
        public string DatabasePath;
        public bool DeadGWDetectEnabled;
        /// <summary>
        /// Array fields may be null; ToString checks each one before looping, so a null array is
        /// simply left out of the output.
        /// </summary>
        public string[] DefaultIPGateway;
        public byte DefaultTOS;
        public byte DefaultTTL;
        public string Description;
        public bool DHCPEnabled;
        /// <summary>
        /// Object-typed fields accept any value; ToString formats them with {0}, so a null prints
        /// as an empty value, e.g. "DHCPLeaseExpires:" followed directly by the newline.
        /// </summary>
        public object DHCPLeaseExpires;
        public object DHCPLeaseObtained;
        public string DHCPServer;
        public string DNSDomain;
        public string[] DNSDomainSuffixSearchOrder;
        public bool DNSEnabledForWINSResolution;
        public string DNSHostName;
        public string[] DNSServerSearchOrder;
        public bool DomainDNSRegistrationEnabled;
        public long ForwardBufferMemory;
        public bool FullDNSRegistrationEnabled;
        public short[] GatewayCostMetric;
        public byte IGMPLevel;
        public object Index;
        public object InterfaceIndex;
        /// <summary>
        /// Each entry of IPAddresses is written under the label "IPAddress" rather than
        /// "IPAddresses".
        /// </summary>
        public string[] IPAddresses;
        public string IPAddress;
        public object IPConnectionMetric;
        public bool IPEnabled;
        public bool IPFilterSecurityEnabled;
        public bool IPPortSecurityEnabled;
        public string[] IPSecPermitIPProtocols;
        public string[] IPSecPermitTCPPorts;
        public string[] IPSecPermitUDPPorts;
        public string[] IPSubnet;
        public bool IPUseZeroBroadcast;
        public string IPXAddress;
        public bool IPXEnabled;
        public long[] IPXFrameType;
        public long IPXMediaType;
        public string[] IPXNetworkNumber;
        public string IPXVirtualNetNumber;
        public long KeepAliveInterval;
        public long KeepAliveTime;
        public string MACAddress;
        public long MTU;
        public long NumForwardPackets;
        public bool PMTUBHDetectEnabled;
        public bool PMTUDiscoveryEnabled;
        public string ServiceName;
        public string SettingID;
        public object TcpipNetbiosOptions;
        public long TcpMaxConnectRetransmissions;
        public long TcpMaxDataRetransmissions;
        public long TcpNumConnections;
        public bool TcpUseRFC1122UrgentPointer;
        public long TcpWindowSize;
        public bool WINSEnableLMHostsLookup;
        public string WINSHostLookupFile;
        public string WINSPrimaryServer;
        public string WINSScopeID;
        public string WINSSecondaryServer;
        #endregion

        #region Methods

        /// <summary>
        /// Format IP & IP-based adapter properties as string
        /// </summary>
        public override string ToString()
        {
            // One builder collects every line, and the lines are returned as a single string in
            // the order they are appended.
            StringBuilder stringBuilder = new StringBuilder();
            // Booleans format as "True" or "False", so this line reads, for example,
            // "ArpAlwaysSourceRoute:False".
            stringBuilder.AppendFormat("ArpAlwaysSourceRoute:{0}\n", ArpAlwaysSourceRoute);
            stringBuilder.AppendFormat("ArpUseEtherSNAP:{0}\n", ArpUseEtherSNAP);
            stringBuilder.AppendFormat("Caption:{0}\n", Caption);
            stringBuilder.AppendFormat("DatabasePath:{0}\n", DatabasePath);
            stringBuilder.AppendFormat("DeadGWDetectEnabled:{0}\n", DeadGWDetectEnabled);
            // A gateway list of {"x", "y"} produces two lines, "DefaultIPGateway:x" and
            // "DefaultIPGateway:y", so a reader of the output must group repeated labels back into
            // one list.
            if (DefaultIPGateway != null)
            {
                foreach (string item in DefaultIPGateway)
                    stringBuilder.AppendFormat("DefaultIPGateway:{0}\n", item);
            }
            stringBuilder.AppendFormat("DefaultTOS:{0}\n", DefaultTOS);
            stringBuilder.AppendFormat("DefaultTTL:{0}\n", DefaultTTL);
            stringBuilder.AppendFormat("Description:{0}\n", Description);
            stringBuilder.AppendFormat("DHCPEnabled:{0}\n", DHCPEnabled);
            stringBuilder.AppendFormat("DHCPLeaseExpires:{0}\n", DHCPLeaseExpires);
            stringBuilder.AppendFormat("DHCPLeaseObtained:{0}\n", DHCPLeaseObtained);
            stringBuilder.AppendFormat("DHCPServer:{0}\n", DHCPServer);
            stringBuilder.AppendFormat("DNSDomain:{0}\n", DNSDomain);
            if (DNSDomainSuffixSearchOrder != null)
            {
                foreach (string item in DNSDomainSuffixSearchOrder)
                    stringBuilder.AppendFormat("DNSDomainSuffixSearchOrder:{0}\n", item);
            }
            // DNSHostName is written before DNSEnabledForWINSResolution, the reverse of their
            // field order; the output follows these calls, not the field declarations.
            stringBuilder.AppendFormat("DNSHostName:{0}\n", DNSHostName);
            stringBuilder.AppendFormat("DNSEnabledForWINSResolution:{0}\n", DNSEnabledForWINSResolution);
            if (DNSServerSearchOrder != null)
            {
                foreach (string item in DNSServerSearchOrder)
                    stringBuilder.AppendFormat("DNSServerSearchOrder:{0}\n", item);
            }
            stringBuilder.AppendFormat("DomainDNSRegistrationEnabled:{0}\n", DomainDNSRegistrationEnabled);
            stringBuilder.AppendFormat("ForwardBufferMemory:{0}\n", ForwardBufferMemory);
            stringBuilder.AppendFormat("FullDNSRegistrationEnabled:{0}\n", FullDNSRegistrationEnabled);
            // The element type here is short, so gateway metrics print as plain integers, one line
            // per gateway entry.
            if (GatewayCostMetric != null)
            {
                foreach (short item in GatewayCostMetric)
                    stringBuilder.AppendFormat("GatewayCostMetric:{0}\n", item);
            }
            stringBuilder.AppendFormat("IGMPLevel:{0}\n", IGMPLevel);
            // Index and InterfaceIndex are objects, so their text comes from whatever ToString the
            // assigned value provides.
            stringBuilder.AppendFormat("Index:{0}\n", Index);
            stringBuilder.AppendFormat("InterfaceIndex:{0}\n", InterfaceIndex);
            if (IPAddresses != null)
            {
                foreach (string item in IPAddresses)
                    stringBuilder.AppendFormat("IPAddress:{0}\n", item);
            }
            stringBuilder.AppendFormat("IPConnectionMetric:{0}\n", IPConnectionMetric);
            stringBuilder.AppendFormat("IPEnabled:{0}\n", IPEnabled);
            stringBuilder.AppendFormat("IPFilterSecurityEnabled:{0}\n", IPFilterSecurityEnabled);
            stringBuilder.AppendFormat("IPPortSecurityEnabled:{0}\n", IPPortSecurityEnabled);
            if (IPSecPermitIPProtocols != null)
            {
                foreach (string item in IPSecPermitIPProtocols)
                    stringBuilder.AppendFormat("IPSecPermitIPProtocols:{0}\n", item);
            }
            if (IPSecPermitTCPPorts != null)
            {
                foreach (string item in IPSecPermitTCPPorts)
                    stringBuilder.AppendFormat("IPSecPermitTCPPorts:{0}\n", item);
            }
            if (IPSecPermitUDPPorts != null)
            {
                foreach (string item in IPSecPermitUDPPorts)
                    stringBuilder.AppendFormat("IPSecPermitUDPPorts:{0}\n", item);
            }
            // Subnet entries are written as their own block after the IPSec lists, so they are not
            // interleaved with the address lines above.
            if (IPSubnet != null)
            {
                foreach (string item in IPSubnet)
                    stringBuilder.AppendFormat("IPSubnet:{0}\n", item);
            }
            stringBuilder.AppendFormat("IPUseZeroBroadcast:{0}\n", IPUseZeroBroadcast);
            stringBuilder.AppendFormat("IPXAddress:{0}\n", IPXAddress);
            stringBuilder.AppendFormat("IPXEnabled:{0}\n", IPXEnabled);
            // IPX frame types are longs and print as raw numbers, with no names attached to them.
            if (IPXFrameType != null)
            {
                foreach (long item in IPXFrameType)
                    stringBuilder.AppendFormat("IPXFrameType:{0}\n", item);
            }
            stringBuilder.AppendFormat("IPXMediaType:{0}\n", IPXMediaType);
            if (IPXNetworkNumber != null)
            {
                foreach (string item in IPXNetworkNumber)
                    stringBuilder.AppendFormat("IPXNetworkNumber:{0}\n", item);
            }
            stringBuilder.AppendFormat("IPXVirtualNetNumber:{0}\n", IPXVirtualNetNumber);
            stringBuilder.AppendFormat("KeepAliveInterval:{0}\n", KeepAliveInterval);
            stringBuilder.AppendFormat("KeepAliveTime:{0}\n", KeepAliveTime);
            stringBuilder.AppendFormat("MACAddress:{0}\n", MACAddress);
            stringBuilder.AppendFormat("MTU:{0}\n", MTU);
            stringBuilder.AppendFormat("NumForwardPackets:{0}\n", NumForwardPackets);
            stringBuilder.AppendFormat("PMTUBHDetectEnabled:{0}\n", PMTUBHDetectEnabled);
            stringBuilder.AppendFormat("PMTUDiscoveryEnabled:{0}\n", PMTUDiscoveryEnabled);
            stringBuilder.AppendFormat("ServiceName:{0}\n", ServiceName);
            stringBuilder.AppendFormat("SettingID:{0}\n", SettingID);
            stringBuilder.AppendFormat("TcpipNetbiosOptions:{0}\n", TcpipNetbiosOptions);
            stringBuilder.AppendFormat("TcpMaxConnectRetransmissions:{0}\n", TcpMaxConnectRetransmissions);
            stringBuilder.AppendFormat("TcpMaxDataRetransmissions:{0}\n", TcpMaxDataRetransmissions);
            stringBuilder.AppendFormat("TcpNumConnections:{0}\n", TcpNumConnections);
            stringBuilder.AppendFormat("TcpUseRFC1122UrgentPointer:{0}\n", TcpUseRFC1122UrgentPointer);
            stringBuilder.AppendFormat("TcpWindowSize:{0}\n", TcpWindowSize);
            stringBuilder.AppendFormat("WINSEnableLMHostsLookup:{0}\n", WINSEnableLMHostsLookup);
            stringBuilder.AppendFormat("WINSHostLookupFile:{0}\n", WINSHostLookupFile);
            stringBuilder.AppendFormat("WINSPrimaryServer:{0}\n", WINSPrimaryServer);
            stringBuilder.AppendFormat("WINSScopeID:{0}\n", WINSScopeID);
            stringBuilder.AppendFormat("WINSSecondaryServer:{0}\n", WINSSecondaryServer);
            // The result ends with a trailing "\n", so splitting it on newlines gives one final
            // empty entry.
            return stringBuilder.ToString();
        }

        #endregion
    }
}
