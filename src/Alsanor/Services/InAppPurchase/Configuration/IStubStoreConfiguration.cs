/*
 * Configuration for a stub store whose product list is supplied directly; SetProducts returns the
 * configuration so calls can be chained.
 */
using System.Collections.Generic;

namespace Alsanor.Services.InAppPurchase.Configuration {

	public interface IStubStoreConfiguration : IStoreConfiguration {

		IStubStoreConfiguration SetProducts (List<Product> products);

	}

}
