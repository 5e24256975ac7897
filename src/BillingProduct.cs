/*
 * Holds purchase records in serializable form: TransactionEntry copies a BillingTransaction into
 * plain fields and stores its dates as longs, and TransactionsRoot wraps an array of entries so
 * the whole set can be serialized as one object. BillingStateProduct pairs a StateProduct with a
 * BillingProduct.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

[Serializable]
public class TransactionsRoot
{
    public TransactionEntry[] array;

    /// <summary>
    /// Each get builds a new list copied from array, so changes to the returned list leave array
    /// unchanged until they are written back through the setter. A null array makes the getter
    /// throw.
    /// </summary>
    public List<TransactionEntry> rootList
    {
        get
        {
            return new List<TransactionEntry>(array);
        }
        set
        {
            array = value.ToArray();
        }
    }
}

[Serializable]
public class TransactionEntry
{
    public string productIdentifier;
    /// <summary>
    /// Dates are kept as the long from DateTime.ToBinary, which FromBinary turns back into a
    /// DateTime with the same Kind. A zero value reads back as DateTime.MinValue.
    /// </summary>
    public long _transactionDateUTC;
    public long _transactionDateLocal;
    public string transactionIdentifier;
    public string transactionReceipt;
    public string rawPurchaseData;
    public int retryCount = 0;

    /// <summary>
    /// This field is not serialized, so it reads back as false after loading, while retryCount
    /// keeps its stored value.
    /// </summary>
    [NonSerialized]
    public bool retrying = false;
    
    public DateTime transactionDateUTC
    {
        get
        {
            return DateTime.FromBinary(_transactionDateUTC);
        }
        set
        {
            _transactionDateUTC = value.ToBinary ();
        }
    }

    public DateTime transactionDateLocal {
        get {
            return DateTime.FromBinary(_transactionDateLocal);
        }
        set
        {
            _transactionDateLocal = value.ToBinary ();
        }
    }

    public eBillingTransactionState transactionState;

    public TransactionEntry (BillingTransaction inTransaction)
    {
        productIdentifier = inTransaction.ProductIdentifier;
        transactionDateUTC =  inTransaction.TransactionDateUTC;
        transactionDateLocal = inTransaction.TransactionDateLocal;
        transactionIdentifier = inTransaction.TransactionIdentifier;
        transactionReceipt = inTransaction.TransactionReceipt;
        rawPurchaseData = inTransaction.RawPurchaseData;
        transactionState = inTransaction.TransactionState;
       
    }

    public TransactionEntry ()
    {
    
    }
    
    public override string ToString ()
    {
        return string.Format ("[TransactionEntry: productIdentifier={0}, transactionDateUTC={1}, transactionDateLocal={2}, transactionIdentifier={3}, transactionReceipt={4}, rawPurchaseData={5}]", productIdentifier, transactionDateUTC, transactionDateLocal, transactionIdentifier, transactionReceipt, rawPurchaseData);
    }
}

public class BillingStateProduct
{
    public StateProduct stateProduct;
    public BillingProduct billingProduct;
}
