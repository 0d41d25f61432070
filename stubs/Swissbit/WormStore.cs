// Stand-in für die Swissbit-TSE-API (WormStore, proprietär, nicht erhältlich), geschrieben aus den Aufrufern
// (PosDeviceListener SwissWorm). Eine schlichte TSE: der Gerätepfad ist ein Ordner, darin hält "worm.state" den Zustand
// (Schlüssel, PINs, Zähler, Clients). Signaturen: HMAC-SHA256 über die protokollierten Daten.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public enum WormUserId
{
    Unauthenticated,
    Admin,
    TimeAdmin
}

public enum WormInitializationState
{
    Uninitialized,
    Initialized,
    Decommissioned
}

public class WormException : Exception
{
    public WormException(string message) : base(message)
    {
    }
}

public class WormInfo
{
    private readonly WormStore _store;

    internal WormInfo(WormStore store)
    {
        _store = store;
    }

    public byte[] tsePublicKey() => _store.PublicKey;
    public bool isCtssInterfaceActive() => _store.Initialized;
    public WormInitializationState initializationState() => _store.Initialized ? WormInitializationState.Initialized : WormInitializationState.Uninitialized;
    public bool hasValidTime() => _store.TimeValid;
    public bool hasPassedSelfTest() => _store.SelfTestPassed;
}

public class WormTransactionResponse
{
    private readonly ulong _transactionNumber, _logTime, _signatureCounter;
    private readonly byte[] _serialNumber, _signature;

    internal WormTransactionResponse(ulong transactionNumber, ulong logTime, byte[] serialNumber, ulong signatureCounter, byte[] signature)
    {
        _transactionNumber = transactionNumber;
        _logTime = logTime;
        _serialNumber = serialNumber;
        _signatureCounter = signatureCounter;
        _signature = signature;
    }

    public ulong transactionNumber() => _transactionNumber;
    public ulong logTime() => _logTime;
    public byte[] serialNumber() => _serialNumber;
    public ulong signatureCounter() => _signatureCounter;
    public byte[] signature() => _signature;
}

public class WormStore : IDisposable
{
    private readonly string _stateFile;
    private readonly Dictionary<string, string> _state = new Dictionary<string, string>();
    private readonly HashSet<WormUserId> _loggedIn = new HashSet<WormUserId>();
    private readonly HashSet<ulong> _open = new HashSet<ulong>();
    private long _timeOffset;

    /// <param name="path">Ordner der TSE; ein angehängtes ':' (Laufwerksbuchstabe unter Windows) wird ignoriert</param>
    public WormStore(string path)
    {
        var dir = (path ?? string.Empty).TrimEnd(':');
        if (dir.Length == 0 || !Directory.Exists(dir))
            throw new WormException("TSE not found: " + path);

        _stateFile = Path.Combine(dir, "worm.state");
        if (File.Exists(_stateFile))
        {
            foreach (var line in File.ReadAllLines(_stateFile).Where(l => l.Contains("=")))
                _state[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
        }
        else
        {
            var key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            _state["key"] = Convert.ToBase64String(key);
            Save();
        }
    }

    internal bool Initialized => Get("initialized") == "1";
    internal bool SelfTestPassed { get; private set; }
    internal bool TimeValid { get; private set; }

    private byte[] Key => Convert.FromBase64String(_state["key"]);

    internal byte[] PublicKey
    {
        get
        {
            using (var sha = SHA256.Create())
            {
                var a = sha.ComputeHash(Key.Concat(new byte[] { 1 }).ToArray());
                var b = sha.ComputeHash(Key.Concat(new byte[] { 2 }).ToArray());
                return new byte[] { 4 }.Concat(a).Concat(b).ToArray();
            }
        }
    }

    private byte[] SerialNumber
    {
        get
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(PublicKey);
        }
    }

    public WormInfo info() => new WormInfo(this);

    public void tse_runSelfTest(string clientId)
    {
        SelfTestPassed = true;
    }

    public void tse_setup(byte[] credentialSeed, byte[] adminPuk, byte[] adminPin, byte[] timeAdminPin, string clientId)
    {
        if (!SelfTestPassed)
            throw new WormException("self test required");
        if (Initialized)
            throw new WormException("TSE already initialized");

        _state["adminPuk"] = Convert.ToBase64String(adminPuk);
        _state["adminPin"] = Convert.ToBase64String(adminPin);
        _state["timeAdminPin"] = Convert.ToBase64String(timeAdminPin);
        _state["clients"] = clientId;
        _state["initialized"] = "1";
        Save();
    }

    public void user_login(WormUserId user, byte[] pin)
    {
        if (!Initialized)
            throw new WormException("TSE not initialized");
        if (!Convert.ToBase64String(pin ?? new byte[0]).Equals(Get(PinKey(user))))
            throw new WormException("authentication failed");
        _loggedIn.Add(user);
    }

    public void user_logout(WormUserId user)
    {
        if (!_loggedIn.Remove(user))
            throw new WormException("user not logged in");
    }

    public void user_unblock(WormUserId user, byte[] puk, byte[] newPin)
    {
        if (user != WormUserId.Admin || !Convert.ToBase64String(puk ?? new byte[0]).Equals(Get("adminPuk")))
            throw new WormException("unblock failed");
        _state["adminPin"] = Convert.ToBase64String(newPin);
        Save();
    }

    /// <param name="time">Unix-Zeit in Sekunden</param>
    public void tse_updateTime(ulong time)
    {
        if (!_loggedIn.Contains(WormUserId.TimeAdmin))
            throw new WormException("time admin not logged in");
        _timeOffset = (long)time - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        TimeValid = true;
    }

    public WormTransactionResponse transaction_start(string clientId, byte[] processData, string processType)
    {
        CheckReady(clientId);
        var number = Next("transactionCounter");
        _open.Add(number);
        return Sign(number, "start", processData, processType);
    }

    public WormTransactionResponse transaction_finish(string clientId, ulong transactionNumber, byte[] processData, string processType)
    {
        CheckReady(clientId);
        if (!_open.Remove(transactionNumber))
            throw new WormException("transaction not open: " + transactionNumber);
        return Sign(transactionNumber, "finish", processData, processType);
    }

    public void Dispose()
    {
        _loggedIn.Clear();
    }

    private void CheckReady(string clientId)
    {
        if (!Initialized || !SelfTestPassed)
            throw new WormException("TSE not ready");
        if (!TimeValid)
            throw new WormException("time not set");
        if (!Get("clients").Split(',').Contains(clientId))
            throw new WormException("client not registered: " + clientId);
    }

    private WormTransactionResponse Sign(ulong number, string operation, byte[] processData, string processType)
    {
        var counter = Next("signatureCounter");
        var logTime = (ulong)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + _timeOffset);
        var message = Encoding.UTF8.GetBytes(number + "|" + counter + "|" + logTime + "|" + operation + "|" + processType + "|")
            .Concat(processData ?? new byte[0]).ToArray();
        using (var hmac = new HMACSHA256(Key))
            return new WormTransactionResponse(number, logTime, SerialNumber, counter, hmac.ComputeHash(message));
    }

    private ulong Next(string counter)
    {
        var value = ulong.Parse(Get(counter) ?? "0") + 1;
        _state[counter] = value.ToString();
        Save();
        return value;
    }

    private static string PinKey(WormUserId user) => user == WormUserId.Admin ? "adminPin" : "timeAdminPin";

    private string Get(string key) => _state.TryGetValue(key, out var value) ? value : null;

    private void Save()
    {
        File.WriteAllLines(_stateFile, _state.Select(p => p.Key + "=" + p.Value));
    }
}
