/*
 * Validates caller-supplied strings, builds a request for one of two SOAP services over WCF
 * BasicHttpBinding, and returns a status string taken from the service reply or from a fixed
 * table. DllFunc picks its path from the first argument. One value sends two e-mail fields to
 * MSadClient and returns that reply directly. Otherwise, e-mail, key and product name go into a
 * ReqInputParam, which is then filled with machine identifiers and sent to BKRegClient for either
 * registration or a license check. All literal text and numeric thresholds are read by index from
 * EmbeddedStringTable and EmbeddedDataReader, and each stage logs through
 * SystemInfoHelper.WriteLogEntry.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Licensing;
using ServiceReference1;
using ServiceReference2;

namespace MacMBoxExport
{
    /// <summary>
    /// Holds one async entry point plus static fields; ProductSuffix is static, so a value stored
    /// by one call is seen by every instance and every later call.
    /// </summary>
    public class MSWinClass1
    {
        /// <summary>
        /// Written only by DllFunc when the fourth argument contains the separator; otherwise it
        /// keeps whatever an earlier call stored.
        /// </summary>
        public static string ProductSuffix = string.Empty;
        /// <summary>
        /// Reads entry 314, the same entry DllFunc uses as its initial mode, as the registration
        /// selector and as the default result of both service paths.
        /// </summary>
        public static string DefaultValue = EmbeddedStringTable.ReadInternedString(314);

        /// <summary>
        /// Reports outcomes as strings rather than exceptions: each validation failure and each
        /// caught exception returns its own table entry, so a caller tells the failing stage apart
        /// by the value returned. Arguments are checked in order, and the first one that is null or
        /// too short ends the call.
        /// </summary>
        public async Task<string> DllFunc(string one, string two, string three, string four)
        {
            // The same entry is logged again once argument validation has finished, so both points
            // appear in the log.
            SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(885));
            // This initial value never reaches the comparisons below: it is replaced by the first
            // argument, or the method returns before any comparison.
            string mode = EmbeddedStringTable.ReadInternedString(314);
            // request serves the registration and check paths; adRequest is used only when the
            // mode selects the MSadClient branch.
            ReqInputParam request = new ReqInputParam();
            ADInputParam adRequest = new ADInputParam();
            try
            {
                // The length must exceed a stored threshold; a null argument fails the same test
                // and returns early.
                if (one != null && one.Length > EmbeddedDataReader.ReadInt32(212))
                {
                    mode = one;
                }
                else { SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(910)); return EmbeddedStringTable.ReadInternedString(937); }
                // A mode equal to entry 942 takes the MSadClient path. Any other mode fills
                // request and continues to the identity stage, where only entries 314 and 1829
                // lead to a service call.
                if (mode == EmbeddedStringTable.ReadInternedString(942))
                {
                    if (two != null && two.Length > EmbeddedDataReader.ReadInt32(216))
                    {
                        adRequest.Email1 = two;
                    }
                    else { SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(945)); return EmbeddedStringTable.ReadInternedString(972); }
                    if (three != null && three.Length > EmbeddedDataReader.ReadInt32(220))
                    {
                        adRequest.Email2 = three;
                    }
                    else { SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(979)); return EmbeddedStringTable.ReadInternedString(1006); }
                    // The binding is built fresh on every call, with its security mode cast from a
                    // stored integer; the endpoint address comes from a different entry than the
                    // one BKRegClient uses.
                    BasicHttpBinding adBinding = new BasicHttpBinding();
                    adBinding.Name = EmbeddedStringTable.ReadInternedString(1013);
                    adBinding.Security.Mode = (BasicHttpSecurityMode)EmbeddedDataReader.ReadInt32(224);
                    adBinding.Namespace = EmbeddedStringTable.ReadInternedString(1022);
                    EndpointAddress adEndpoint = new EndpointAddress(EmbeddedStringTable.ReadInternedString(199));
                    MSadClient adClient = new MSadClient(adBinding, adEndpoint);
                    GetTenResponse tenResponse;
                    try
                    {
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1121));
                        // Any exception here, transport faults included, is logged and turned into
                        // a fixed return value instead of propagating to the caller.
                        tenResponse = await adClient.GetTenAsync(adRequest);
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1142));
                    }
                    catch (Exception ex)
                    {
                        string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(1159));
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1192));
                        return EmbeddedStringTable.ReadInternedString(1219);
                    }
                    try
                    {
                        // A non-null reply returns the service's response field unchanged; this
                        // path applies no local mapping.
                        if (tenResponse != null)
                        {
                            SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1226));
                            return tenResponse.response;
                        }
                    }
                    catch (Exception ex)
                    {
                        string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(1159));
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1249));
                        return EmbeddedStringTable.ReadInternedString(1276);
                    }
                }
                else
                {
                    // Each field has its own stored minimum length, and each failure logs and
                    // returns a distinct entry.
                    if (two != null && two.Length > EmbeddedDataReader.ReadInt32(236))
                    {
                        request.Email = two;
                    }
                    else { SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1283)); return EmbeddedStringTable.ReadInternedString(1310); }
                    if (three != null && three.Length > EmbeddedDataReader.ReadInt32(240))
                    {
                        request.LicKey = three;
                    }
                    else { SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1315)); return EmbeddedStringTable.ReadInternedString(1342); }
                    if (four != null && four.Length > EmbeddedDataReader.ReadInt32(244))
                    {
                        // Any exception from the search or from Substring is swallowed, so
                        // ProdName is still set even when suffix extraction fails.
                        try
                        {
                            // Substring takes a start index read from stored data, with
                            // separatorIndex as the length. For example, with a start of 0 and the
                            // last separator at index 5, the first five characters are stored.
                            int separatorIndex = four.LastIndexOf(EmbeddedStringTable.ReadInternedString(1347));
                            if (separatorIndex != EmbeddedDataReader.ReadInt32(248))
                            {
                                ProductSuffix = four.Substring(EmbeddedDataReader.ReadInt32(252), separatorIndex);
                            }
                        }
                        catch
                        {
                        }
                        // The whole fourth argument is sent, not the extracted part.
                        request.ProdName = four;
                    }
                    else { SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1350)); return EmbeddedStringTable.ReadInternedString(1377); }
                }
            }
            catch (Exception ex)
            {
                string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(1382));
                SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1409));
                return EmbeddedStringTable.ReadInternedString(1436);
            }
            SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(885));
            try
            {
                // Initialized because they are passed by ref below, and C# requires ref arguments
                // to be definitely assigned.
                string machineSerial = "";
                string diskSerial = "";
                string osVersion = String.Empty;
                string userName = String.Empty;
                string machineName = String.Empty;
                string processorCount = String.Empty;
                // Fills both serials by ref. Both branches apply the same rule, replacing a serial
                // shorter than a stored threshold with a fixed entry, and differ only in which
                // thresholds they read.
                int identityResult = SystemInfoHelper.ReadSystemIdentity(ref machineSerial, ref diskSerial);
                if (identityResult == EmbeddedDataReader.ReadInt32(256))
                {
                    if (machineSerial.Length < EmbeddedDataReader.ReadInt32(260))
                    {
                        machineSerial = EmbeddedStringTable.ReadInternedString(1441);
                    }
                    if (diskSerial.Length < EmbeddedDataReader.ReadInt32(264))
                    {
                        diskSerial = EmbeddedStringTable.ReadInternedString(1454);
                    }
                }
                else
                {
                    if (machineSerial.Length < EmbeddedDataReader.ReadInt32(268))
                    {
                        machineSerial = EmbeddedStringTable.ReadInternedString(1441);
                    }
                    if (diskSerial.Length < EmbeddedDataReader.ReadInt32(272))
                    {
                        diskSerial = EmbeddedStringTable.ReadInternedString(1454);
                    }
                }
                SystemInfoHelper.ReadDetailedSystemInfo(ref osVersion, ref userName, ref machineName, ref processorCount);
                // Task.Run followed by GetResult blocks this thread until the IP lookup completes;
                // an exception from it is rethrown here, caught below, and ends the call.
                string publicIp = Task.Run(() => SystemInfoHelper.GetPublicIpAsync()).GetAwaiter().GetResult();
                // HDSr and MCSr each join three values with the same separator entry: disk serial,
                // processor count and OS version here, then machine serial, machine name and
                // public IP.
                request.HDSr = diskSerial + EmbeddedStringTable.ReadInternedString(1467) + processorCount + EmbeddedStringTable.ReadInternedString(1467) + osVersion;
                // IntFlag comes from stored data, and Flag is sent empty on every call.
                request.IntFlag = EmbeddedDataReader.ReadInt32(300);
                request.Flag = "";
                request.MCSr = machineSerial + EmbeddedStringTable.ReadInternedString(1467) + machineName + EmbeddedStringTable.ReadInternedString(1467) + publicIp;
            }
            catch (Exception ex)
            {
                string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(1470));
                SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1497));
                return EmbeddedStringTable.ReadInternedString(1526);
            }
            // The mode chosen from the first argument decides the call: entry 314 registers, entry
            // 1829 checks the license, and any other mode reaches the final fallback return.
            if (mode == EmbeddedStringTable.ReadInternedString(314))
            {
                SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1531));
                try
                {
                    // Registration and the license check share the binding name, namespace and
                    // endpoint entries, but read their security mode from different stored
                    // integers.
                    BasicHttpBinding regBinding = new BasicHttpBinding();
                    regBinding.Name = EmbeddedStringTable.ReadInternedString(1568);
                    regBinding.Security.Mode = (BasicHttpSecurityMode)EmbeddedDataReader.ReadInt32(332);
                    regBinding.Namespace = EmbeddedStringTable.ReadInternedString(1579);
                    EndpointAddress regEndpoint = new EndpointAddress(EmbeddedStringTable.ReadInternedString(82));
                    BKRegClient regClient = new BKRegClient(regBinding, regEndpoint);
                    RegistrationResponse registrationResponse;
                    try
                    {
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1680));
                        registrationResponse = await regClient.RegistrationAsync(request);
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1713));
                    }
                    catch (Exception ex)
                    {
                        string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(1742));
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1769));
                        return EmbeddedStringTable.ReadInternedString(1798);
                    }
                    string registrationResult = EmbeddedStringTable.ReadInternedString(314);
                    // A null reply object returns entry 1841 instead of the default.
                    if (registrationResponse != null)
                    {
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1803));
                        string responseText = registrationResponse.response;
                        // A reply is decoded only when its length equals a stored value. One
                        // character at a stored position, minus a stored base, then selects the
                        // result; for example, a difference of 3 yields entry 942, the same entry
                        // that selects the MSadClient mode. Differences outside 0 to 6, any other
                        // length and null text all keep the default entry 314.
                        if (responseText != null && responseText.Length == EmbeddedDataReader.ReadInt32(348))
                        {
                            switch (responseText[EmbeddedDataReader.ReadInt32(352)] - EmbeddedDataReader.ReadInt32(356))
                            {
                                case 0:
                                    registrationResult = EmbeddedStringTable.ReadInternedString(1826);
                                    break;
                                case 1:
                                    registrationResult = EmbeddedStringTable.ReadInternedString(314);
                                    break;
                                case 2:
                                    registrationResult = EmbeddedStringTable.ReadInternedString(1829);
                                    break;
                                case 3:
                                    registrationResult = EmbeddedStringTable.ReadInternedString(942);
                                    break;
                                case 4:
                                    registrationResult = EmbeddedStringTable.ReadInternedString(1832);
                                    break;
                                case 5:
                                    registrationResult = EmbeddedStringTable.ReadInternedString(1835);
                                    break;
                                case 6:
                                    registrationResult = EmbeddedStringTable.ReadInternedString(1838);
                                    break;
                            }
                        }
                    }
                    else { registrationResult = EmbeddedStringTable.ReadInternedString(1841); }
                    // Both a decoded reply and the default are logged the same way before
                    // returning.
                    SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1846));
                    return registrationResult;
                }
                catch (Exception ex)
                {
                    string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                    SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(1875));
                    SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1902));
                    return EmbeddedStringTable.ReadInternedString(1931);
                }
            }
            if (mode == EmbeddedStringTable.ReadInternedString(1829))
            {
                SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1936));
                try
                {
                    BasicHttpBinding checkBinding = new BasicHttpBinding();
                    checkBinding.Name = EmbeddedStringTable.ReadInternedString(1568);
                    checkBinding.Security.Mode = (BasicHttpSecurityMode)EmbeddedDataReader.ReadInt32(364);
                    checkBinding.Namespace = EmbeddedStringTable.ReadInternedString(1579);
                    EndpointAddress checkEndpoint = new EndpointAddress(EmbeddedStringTable.ReadInternedString(82));
                    BKRegClient checkClient = new BKRegClient(checkBinding, checkEndpoint);
                    CheckLicenseResponse checkResponse;
                    try
                    {
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(1971));
                        checkResponse = await checkClient.CheckLicenseAsync(request);
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(2002));
                    }
                    catch (Exception ex)
                    {
                        string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(2029));
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(2056));
                        return EmbeddedStringTable.ReadInternedString(2085);
                    }
                    // A reply is echoed back only when it equals one of four table entries.
                    // Anything else, null text included, returns entry 314, and a null reply
                    // object returns entry 2103.
                    string checkResult = EmbeddedStringTable.ReadInternedString(314);
                    if (checkResponse != null)
                    {
                        SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(2090));
                        string responseText = checkResponse.response;
                        if (responseText == EmbeddedStringTable.ReadInternedString(1826))
                        {
                            checkResult = EmbeddedStringTable.ReadInternedString(1826);
                        }
                        else if (responseText == EmbeddedStringTable.ReadInternedString(314))
                        {
                            checkResult = EmbeddedStringTable.ReadInternedString(314);
                        }
                        else if (responseText == EmbeddedStringTable.ReadInternedString(1829))
                        {
                            checkResult = EmbeddedStringTable.ReadInternedString(1829);
                        }
                        else if (responseText == EmbeddedStringTable.ReadInternedString(942))
                        {
                            checkResult = EmbeddedStringTable.ReadInternedString(942);
                        }
                    }
                    else { checkResult = EmbeddedStringTable.ReadInternedString(2103); }
                    SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(2108));
                    return checkResult;
                }
                catch (Exception ex)
                {
                    string error = String.Format(EmbeddedStringTable.ReadInternedString(533), ex);
                    SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(574) + error + EmbeddedStringTable.ReadInternedString(2135));
                    SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(2162));
                    return EmbeddedStringTable.ReadInternedString(2191);
                }
            }
            // Reached when the mode matches neither service selector above; it logs once and
            // returns its own entry.
            SystemInfoHelper.WriteLogEntry(EmbeddedStringTable.ReadInternedString(2196));
            return EmbeddedStringTable.ReadInternedString(2225);
        }
    }
}
