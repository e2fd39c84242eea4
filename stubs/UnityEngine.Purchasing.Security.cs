// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): only the namespace is imported by src; nothing validates here.
namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt { }
}
