// Stand-in for the Muneris virtual store (namespace Muneris.VirtualStore). There is no payment here:
// VirtualStore.Purchase answers UNPAID, i.e. every registered IPurchaseStatusCallback gets
// OnProductPackagePurchase(package, VirtualStoreException "Purchase failed: no payment was made").
// Only a test's own call VirtualStore.AnswerPaidForTests(true) makes it answer paid (exception null);
// it stays so until AnswerPaidForTests(false). Nothing in src/ or host/ calls it.
// Product data (package, price, bundled products and quantities) is what the store was given with
// VirtualStore.SetProductPackages, made from the game's package configuration; a paid answer for a
// package it was not given fails ("Unknown product package ...").
// ProductMessage is the store's message that credits products (sent with Muneris.Deliver).
using System.Collections.Generic;
using Muneris.Common;
using UnityEngine;

namespace Muneris.VirtualStore
{
	public static class VirtualStore
	{
		private static readonly Dictionary<string, ProductPackage> packages = new Dictionary<string, ProductPackage>();
		private static bool answerPaid;

		public static void AnswerPaidForTests(bool paid)
		{
			answerPaid = paid;
		}

		public static void SetProductPackages(IEnumerable<ProductPackage> productPackages)
		{
			packages.Clear();
			foreach (ProductPackage p in productPackages)
				packages[p.PackageId] = p;
		}

		public static void Purchase(string packageId)
		{
			Debug.Log("Muneris VirtualStore: purchase " + packageId);
			ProductPackage package;
			VirtualStoreException exception = null;
			if (!packages.TryGetValue(packageId, out package))
			{
				package = new ProductPackage(packageId, packageId, null, new List<ProductPackageBundle>());
				if (answerPaid)
					exception = new VirtualStoreException("Unknown product package " + packageId);
			}
			if (!answerPaid)
				exception = new VirtualStoreException("Purchase failed: no payment was made");
			foreach (IPurchaseStatusCallback c in global::Muneris.Muneris.Callbacks<IPurchaseStatusCallback>())
				c.OnProductPackagePurchase(package, exception);
		}
	}

	public class Product
	{
		public Product(string productId)
		{
			ProductId = productId;
		}

		public string ProductId { get; private set; }
	}

	public class ProductPackageBundle
	{
		public ProductPackageBundle(Product product, int? quantity)
		{
			Product = product;
			Quantity = quantity;
		}

		public Product Product { get; private set; }
		public int? Quantity { get; private set; }
	}

	public class ProductPackage
	{
		// The package's store object is the package itself here, so ObjectId is the package id.
		public ProductPackage(string packageId, string name, string price, List<ProductPackageBundle> bundles)
		{
			PackageId = packageId;
			ObjectId = packageId;
			Name = name;
			Price = price;
			ProductPackageBundles = bundles;
		}

		public string Name { get; private set; }
		public string ObjectId { get; private set; }
		public string PackageId { get; private set; }
		public string Price { get; private set; }
		public List<ProductPackageBundle> ProductPackageBundles { get; private set; }
	}

	// A message from the store that gives products; Source says where they come from ("iap" for a
	// purchase, anything else for a gift or reward), GetText the message's text.
	public class ProductMessage : Message
	{
		public ProductMessage(string source, string text, List<ProductPackageBundle> bundles) : base(text)
		{
			Source = source;
			ProductPackageBundles = bundles;
		}

		public string Source { get; private set; }
		public List<ProductPackageBundle> ProductPackageBundles { get; private set; }

		public string GetText(string source)
		{
			return ToString();
		}
	}

	public class VirtualStoreException : MunerisException
	{
		public VirtualStoreException(string message) : base(message) { }
	}

	public interface IPurchaseStatusCallback
	{
		void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception);
		void OnProductPackageDefer(ProductPackage productPackage, VirtualStoreException exception);
		void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException exception);
	}

	public interface IProductMessageCallback
	{
		void OnProductMessageReceive(ProductMessage productMessages);
	}
}
