// Stand-in für die ältere Swissbit-API (WormAccess), geschrieben aus dem Aufrufer PosDeviceListener SwissBitTse;
// sie reicht alles an den WormStore-Stand-in weiter.
using System;

public class WormEntry
{
}

public class WormAccess : IDisposable
{
    public enum WormUserId
    {
        Admin,
        TimeAdmin
    }

    public class WormAccessInfo
    {
        private readonly WormInfo _info;

        internal WormAccessInfo(WormInfo info)
        {
            _info = info;
        }

        public string TsePublicKey() => Convert.ToBase64String(_info.tsePublicKey());
        public bool IsErsInterfaceActive() => _info.isCtssInterfaceActive();
        public bool IsDecommisioned() => _info.initializationState() == WormInitializationState.Decommissioned;
        public bool IsInitialized() => _info.initializationState() == WormInitializationState.Initialized;
        public bool HasValidTime() => _info.hasValidTime();
        public bool HasPassedSelftest() => _info.hasPassedSelfTest();
    }

    public class WormAccessTransactionResponse
    {
        private readonly WormTransactionResponse _response;

        internal WormAccessTransactionResponse(WormTransactionResponse response)
        {
            _response = response;
        }

        public ulong TransactionNumber() => _response.transactionNumber();
        public ulong LogTime() => _response.logTime();
        public byte[] SerialNumber() => _response.serialNumber();
        public ulong SignatureCounter() => _response.signatureCounter();
        public byte[] Signature() => _response.signature();
    }

    private readonly WormStore _store;

    public WormAccess(string path)
    {
        _store = new WormStore(path);
    }

    public void TseRunSelfTest(string clientId) => _store.tse_runSelfTest(clientId);

    public void TseSetup(byte[] credentialSeed, byte[] adminPuk, byte[] adminPin, byte[] timeAdminPin, string clientId) =>
        _store.tse_setup(credentialSeed, adminPuk, adminPin, timeAdminPin, clientId);

    public void Login(WormUserId user, byte[] pin) =>
        _store.user_login(user == WormUserId.Admin ? global::WormUserId.Admin : global::WormUserId.TimeAdmin, pin);

    /// <summary>Zeit setzen (Unix-Sekunden); der TimeAdmin muss angemeldet sein.</summary>
    public void SetTime(ulong time) => _store.tse_updateTime(time);

    public WormAccessInfo Info() => new WormAccessInfo(_store.info());

    public WormAccessTransactionResponse TransactionStart(string clientId, byte[] processData, string processType) =>
        new WormAccessTransactionResponse(_store.transaction_start(clientId, processData, processType));

    public WormAccessTransactionResponse TransactionFinish(string clientId, ulong transactionNumber, byte[] processData, string processType) =>
        new WormAccessTransactionResponse(_store.transaction_finish(clientId, transactionNumber, processData, processType));

    public void Dispose() => _store.Dispose();
}
