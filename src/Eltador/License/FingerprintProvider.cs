/*
 * Hashes a few machine facts with SHA-256 into a 32-byte fingerprint.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Eltador.License;

public interface IFingerprintProvider
{
    byte[] GetFingerprint();
}

public class FingerprintProvider : IFingerprintProvider
{
    public byte[] GetFingerprint()
    {
        // Without /etc/machine-id this segment is blank, so the hash then varies only with machine
        // name, architecture and processor count.
        var machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
        // The facts are joined with '|' in a fixed order, so changing the order or the separator
        // changes every fingerprint.
        var facts = string.Join('|', Environment.MachineName, RuntimeInformation.OSArchitecture, Environment.ProcessorCount, machineId);
        return SHA256.HashData(Encoding.UTF8.GetBytes(facts));
    }
}
