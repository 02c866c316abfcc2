// Stand-in for the payment server's data and business rules: devices, editions, cards and their
// transactions, loaded from seed.json and kept in memory while the server runs.
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace PaymentApi;

public enum TransactionType { Deposit, Payment }

public enum TransactionState { Success, Failed }

public sealed class Tenant
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
}

public sealed class Device
{
    public string Key { get; set; } = "";
    public string Secret { get; set; } = "";
    public string Name { get; set; } = "";
    public string Tenant { get; set; } = "";
    public List<string> Permissions { get; set; } = [];
    public string? ClientId { get; set; }
    public bool ActivateReference { get; set; }
    public bool IsBlocked { get; set; }
    /// <summary>The last device information the device sent (PUT /api/v1/devices/data).</summary>
    public JsonElement? Data { get; set; }
}

public sealed class Edition
{
    public string Id { get; set; } = "";
    public string Description { get; set; } = "";
    public bool IsActive { get; set; } = true;
    public decimal? MaxCardLimit { get; set; }
    public decimal? MaxMonthlyTopUp { get; set; }
    public DateOnly? ChargeFrom { get; set; }
    public DateOnly? ChargeTo { get; set; }
    public DateOnly? PaymentFrom { get; set; }
    public DateOnly? PaymentTo { get; set; }
}

public sealed class Card
{
    public string Uid { get; set; } = "";
    public string Number { get; set; } = "";
    public string AccountNumber { get; set; } = "";
    public string Edition { get; set; } = "";
    public decimal Balance { get; set; }
    public bool PaymentAllowed { get; set; } = true;
    public bool ChargeAllowed { get; set; } = true;
    /// <summary>An authorization card lets a device without the deposit permission charge.</summary>
    public bool AuthorizesDeposits { get; set; }
}

public sealed class Transaction
{
    public string Number { get; set; } = "";
    public string Device { get; set; } = "";
    public string Card { get; set; } = "";
    public TransactionType Type { get; set; }
    public TransactionState State { get; set; } = TransactionState.Success;
    public decimal Amount { get; set; }
    public decimal BalanceBefore { get; set; }
    public decimal BalanceAfter { get; set; }
    public string? Reference { get; set; }
    public string? InternalReference { get; set; }
    /// <summary>Seed only: the age at server start, so "the last day" holds whenever it runs.</summary>
    public double MinutesAgo { get; set; }
    public DateTime Timestamp { get; set; }
}

public sealed class Seed
{
    public List<Tenant> Tenants { get; set; } = [];
    public List<Device> Devices { get; set; } = [];
    public List<Edition> Editions { get; set; } = [];
    public List<Card> Cards { get; set; } = [];
    public List<Transaction> Transactions { get; set; } = [];
}

/// <summary>A refused request; the server answers it as ErrorResult JSON with this status.</summary>
public sealed class Refusal(int status, int code, string? property, string message) : Exception(message)
{
    public int Status { get; } = status;
    public int Code { get; } = code;
    public string? Property { get; } = property;
}

public sealed class Ledger
{
    public const string Currency = "EUR";
    private readonly Seed _seed;
    private readonly object _lock = new();
    private int _nextNumber = 100001;

    public Ledger(string seedPath)
    {
        _seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), PaymentServer.Json)
            ?? throw new InvalidDataException($"Empty seed file {seedPath}");

        // Seeded history ends at each card's seeded balance: walk it backwards to give every
        // transaction its balances, then number it in time order.
        var now = DateTime.UtcNow;
        foreach (var t in _seed.Transactions)
        {
            t.Timestamp = now.AddMinutes(-t.MinutesAgo);
        }
        foreach (var group in _seed.Transactions.GroupBy(t => t.Card))
        {
            var balance = FindCard(group.Key)?.Balance ?? 0m;
            foreach (var t in group.OrderByDescending(t => t.Timestamp))
            {
                t.BalanceAfter = balance;
                if (t.State == TransactionState.Success)
                {
                    balance += t.Type == TransactionType.Deposit ? -t.Amount : t.Amount;
                }
                t.BalanceBefore = balance;
            }
        }
        _seed.Transactions.Sort((a, b) => a.Timestamp.CompareTo(b.Timestamp));
        foreach (var t in _seed.Transactions)
        {
            t.Number = (_nextNumber++).ToString(CultureInfo.InvariantCulture);
        }
    }

    public Device? FindDevice(string key)
    {
        lock (_lock) return _seed.Devices.FirstOrDefault(d => d.Key == key);
    }

    public Device? Authenticate(string? key, string? secret)
    {
        lock (_lock) return _seed.Devices.FirstOrDefault(d => d.Key == key && d.Secret == secret);
    }

    public void StoreDeviceData(Device device, JsonElement data)
    {
        lock (_lock) device.Data = data.Clone();
    }

    public (Card Card, Edition Edition, decimal? MonthlyTopupRemaining) GetCard(string uid)
    {
        lock (_lock)
        {
            var card = FindCard(uid) ?? throw new Refusal(404, 6, "cardUid", "Karte nicht gefunden.");
            var edition = EditionOf(card);
            return (card, edition, MonthlyTopupRemaining(card, edition));
        }
    }

    public void CheckDepositAuthorization(string uid)
    {
        lock (_lock)
        {
            var card = FindCard(uid) ?? throw new Refusal(404, 6, "cardUid", "Karte nicht gefunden.");
            if (!card.AuthorizesDeposits)
            {
                throw new Refusal(403, 5, "cardUid", "Diese Karte ist nicht zur Freigabe von Aufladungen berechtigt.");
            }
        }
    }

    public Transaction Book(Device device, TransactionType type, string? cardUid, decimal amount,
        string? reference, string? internalReference, string? authCardUid)
    {
        var isDeposit = type == TransactionType.Deposit;
        lock (_lock)
        {
            if (device.IsBlocked)
            {
                throw new Refusal(403, 3, null, "Dieses Gerät ist gesperrt.");
            }
            if (!isDeposit && !device.Permissions.Contains("payment"))
            {
                throw new Refusal(403, 4, null, "Dieses Gerät ist nicht für Zahlungen berechtigt.");
            }
            if (isDeposit && !device.Permissions.Contains("deposit"))
            {
                // Without the permission a charge needs the approval of an authorization card.
                if (string.IsNullOrEmpty(authCardUid))
                {
                    throw new Refusal(403, 4, "authCardUid", "Dieses Gerät ist nicht für Aufladungen berechtigt. Eine Autorisierungskarte ist erforderlich.");
                }
                if (FindCard(authCardUid) is not { AuthorizesDeposits: true })
                {
                    throw new Refusal(403, 5, "authCardUid", "Die Autorisierungskarte ist nicht zur Freigabe von Aufladungen berechtigt.");
                }
            }
            if (device.ActivateReference && string.IsNullOrWhiteSpace(reference))
            {
                throw new Refusal(400, 2, "reference", "Für dieses Gerät ist eine Referenz erforderlich.");
            }
            if (amount <= 0)
            {
                throw new Refusal(400, 1, "amount", "Der Betrag muss größer als 0 sein.");
            }
            if (amount * 100 != Math.Truncate(amount * 100))
            {
                throw new Refusal(400, 1, "amount", "Der Betrag kann nur zwei Dezimalstellen haben.");
            }

            var card = FindCard(cardUid) ?? throw new Refusal(404, 6, "cardUid", "Karte nicht gefunden.");
            var edition = EditionOf(card);
            if (isDeposit ? !card.ChargeAllowed : !card.PaymentAllowed)
            {
                throw new Refusal(403, 7, "cardUid", isDeposit ? "Aufladen ist für diese Karte nicht erlaubt." : "Zahlung ist für diese Karte nicht erlaubt.");
            }
            if (!edition.IsActive)
            {
                throw new Refusal(403, 7, "cardUid", "Die Kartenedition ist nicht aktiv.");
            }

            var today = DateOnly.FromDateTime(DateTime.Now);
            var (from, to) = isDeposit ? (edition.ChargeFrom, edition.ChargeTo) : (edition.PaymentFrom, edition.PaymentTo);
            var what = isDeposit ? "Aufladen" : "Bezahlen";
            if (today < from)
            {
                throw new Refusal(409, 8, null, $"{what} ist mit dieser Karte erst ab {from:dd.MM.yyyy} möglich.");
            }
            if (today > to)
            {
                throw new Refusal(409, 8, null, $"{what} ist mit dieser Karte nur bis {to:dd.MM.yyyy} möglich.");
            }

            if (isDeposit)
            {
                if (card.Balance + amount > edition.MaxCardLimit)
                {
                    throw new Refusal(409, 9, "amount", $"Der Betrag überschreitet das maximale Kartenlimit von {Format(edition.MaxCardLimit.Value)}.");
                }
                var remaining = MonthlyTopupRemaining(card, edition);
                if (amount > remaining)
                {
                    throw new Refusal(409, 10, "amount", $"Der Betrag überschreitet das monatliche Aufladelimit. Verbleibend: {Format(remaining.Value)}.");
                }
            }
            else if (amount > card.Balance)
            {
                throw new Refusal(409, 11, "amount", $"Unzureichendes Guthaben. Aktueller Kontostand: {Format(card.Balance)}.");
            }

            var transaction = new Transaction
            {
                Number = (_nextNumber++).ToString(CultureInfo.InvariantCulture),
                Device = device.Key,
                Card = card.Uid,
                Type = type,
                Amount = amount,
                BalanceBefore = card.Balance,
                BalanceAfter = card.Balance + (isDeposit ? amount : -amount),
                Reference = reference,
                InternalReference = internalReference,
                Timestamp = DateTime.UtcNow
            };
            card.Balance = transaction.BalanceAfter;
            _seed.Transactions.Add(transaction);
            return transaction;
        }
    }

    /// <summary>The device's tenant's transactions in the window, newest first, one page of them.</summary>
    public (List<Transaction> Items, bool HasNextPage) GetTransactions(Device device, DateTime? start, DateTime? end, int page, int size)
    {
        lock (_lock)
        {
            var all = _seed.Transactions
                .Where(t => FindDevice(t.Device)?.Tenant == device.Tenant)
                .Where(t => (start is null || t.Timestamp >= start) && (end is null || t.Timestamp <= end))
                .OrderByDescending(t => t.Timestamp)
                .ToList();
            var skip = (Math.Max(page, 1) - 1) * size;
            return (all.Skip(skip).Take(size).ToList(), all.Count > skip + size);
        }
    }

    public string GetReceipt(Device device, string number)
    {
        lock (_lock)
        {
            var t = _seed.Transactions.FirstOrDefault(t => t.Number == number && FindDevice(t.Device)?.Tenant == device.Tenant)
                ?? throw new Refusal(404, 12, "transactionNumber", "Beleg nicht gefunden.");
            if (t.State != TransactionState.Success)
            {
                throw new Refusal(409, 12, "transactionNumber", "Für diese Transaktion ist kein Beleg verfügbar.");
            }
            var bookedBy = FindDevice(t.Device);
            var receipt = new StringBuilder()
                .AppendLine(_seed.Tenants.FirstOrDefault(x => x.Id == bookedBy?.Tenant)?.Name)
                .AppendLine($"Gerät: {bookedBy?.Name}")
                .AppendLine("--------------------------------")
                .AppendLine(t.Type == TransactionType.Deposit ? "Aufladung" : "Zahlung")
                .AppendLine($"Beleg-Nr.: {t.Number}")
                .AppendLine($"Karte: {FindCard(t.Card)?.Number}");
            if (!string.IsNullOrEmpty(t.Reference))
            {
                receipt.AppendLine($"Referenz: {t.Reference}");
            }
            return receipt
                .AppendLine($"Betrag: {Format(t.Amount)}")
                .AppendLine($"Saldo vorher: {Format(t.BalanceBefore)}")
                .AppendLine($"Saldo nachher: {Format(t.BalanceAfter)}")
                .AppendLine($"Datum: {t.Timestamp.ToLocalTime():dd.MM.yyyy HH:mm:ss}")
                .ToString();
        }
    }

    private Card? FindCard(string? uid) =>
        _seed.Cards.FirstOrDefault(c => string.Equals(c.Uid, uid, StringComparison.OrdinalIgnoreCase));

    private Edition EditionOf(Card card) => _seed.Editions.First(e => e.Id == card.Edition);

    /// <summary>The edition's monthly top-up less this calendar month's successful deposits.</summary>
    private decimal? MonthlyTopupRemaining(Card card, Edition edition)
    {
        if (edition.MaxMonthlyTopUp is not { } max)
        {
            return null;
        }
        var now = DateTime.UtcNow;
        var monthStart = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
        var used = _seed.Transactions
            .Where(t => t.Card == card.Uid && t.Type == TransactionType.Deposit && t.State == TransactionState.Success && t.Timestamp >= monthStart)
            .Sum(t => t.Amount);
        return Math.Max(0m, max - used);
    }

    public static string Format(decimal value) =>
        value.ToString("0.00", CultureInfo.InvariantCulture).Replace('.', ',') + " " + Currency;
}
