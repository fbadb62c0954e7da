/*
 * Provides two data sources over the inherited Entity Framework object context `Context`: one for
 * transaction orders and one for service instances. The list queries switch their entity set to
 * NoTracking for the call and restore the previous MergeOption in a finally block, so the returned
 * lists stay outside the shared context. Quota use works through DecrementOrder, which asks
 * GetOrderForSystem for a currently active order, decrements it and saves, retrying after
 * optimistic concurrency conflicts. Inserting a service instance also links each app version whose
 * visibility is "Public" to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Objects;
using System.Data.SqlClient;
using System.Data.EntityClient;
using System.Transactions;


namespace Weltador.Cloud.AdminDb
{
	/// <summary>
	/// Transaction orders belong to a service order through service_order_id and carry an ordered
	/// quantity and a remaining quantity that DecrementOrder consumes.
	/// </summary>
	public class TransactionOrderDataSource : CloudadminDataSource
	{
		public TransactionOrderDataSource() { }
		public IEnumerable<TransactionOrder> Select()
		{
			// Restoring the old MergeOption keeps NoTracking local to this call, so Get and
			// GetOrderForSystem still receive tracked entities that SaveChanges can write.
			var old = Context.transaction_order_tab.MergeOption;
			Context.transaction_order_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				// ToList runs the query inside the try, while NoTracking is still set. A deferred
				// query returned from here would run later, under the restored option.
				return (from to in Context.transaction_order_tab select to).ToList();
			}
			finally { Context.transaction_order_tab.MergeOption = old; }
		}

		public IEnumerable<TransactionOrder> Select(int serviceOrderId)
		{
			var old = Context.transaction_order_tab.MergeOption;
			Context.transaction_order_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				return (from to in Context.transaction_order_tab where to.service_order_id == serviceOrderId select to).ToList();
			}
			finally { Context.transaction_order_tab.MergeOption = old; }
		}
		public IEnumerable<TransactionOrder> SelectForCustomer(string customerId)
		{
			var old = Context.transaction_order_tab.MergeOption;
			Context.transaction_order_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				var result = from to in Context.transaction_order_tab
							 join so in Context.service_order_tab on to.service_order_id equals so.service_order_id
							 where so.weltador_customer_id == customerId
							 select to;
				return result.ToList();
			}
			finally { Context.transaction_order_tab.MergeOption = old; }
		}
		/// <summary>
		/// Takes orders that expire between one month before and one month after today. It drops
		/// any already expired order whose service order has another order expiring after today,
		/// then returns the `count` earliest by expiry. Example: on 15 March the window is 15 Feb
		/// to 15 Apr. An order that expired on 1 Mar is dropped if its service order also has one
		/// expiring on 1 Apr. These results are not switched to NoTracking.
		/// </summary>
		public IEnumerable<TransactionOrder> SelectByRecentExpire(int count)
		{
			DateTime today = DateTime.Today;
			DateTime startDate = today.AddMonths(-1);
			DateTime endDate = today.AddMonths(1);

			var queryResult = from si in Context.transaction_order_tab
							  where si.expire_date >= startDate && si.expire_date <= endDate
							  select si;

			List<TransactionOrder> ordersList = queryResult.ToList();
			var fullOrders = Select();
			List<TransactionOrder> fullOrderList = new List<TransactionOrder>();
			foreach (TransactionOrder order in ordersList)
			{
				// Only orders already past expiry are candidates for removal. Orders that expire
				// later in the window always stay.
				if (order.expire_date < today)
				{
					if (HasValidServiceInstance(order.service_order_id, today))
					{
						fullOrderList.Add(order);
					}
				}
			}
			// The removal runs in a second loop because removing from ordersList while enumerating
			// it would throw.
			foreach (TransactionOrder order in fullOrderList)
			{
				ordersList.Remove(order);
			}

			// If count is larger than the list, every remaining order is returned. A count of zero
			// or less gives an empty list.
			return ordersList.OrderBy(c => c.expire_date).Take(count).ToList();
		}
		public TransactionOrder Get(int transactionOrderId)
		{

			// This query does not switch to NoTracking, so the order comes back under the
			// context's current MergeOption. It is null when no order has this id.
			return (from to in Context.transaction_order_tab
					where to.tx_order_id == transactionOrderId
					select to).FirstOrDefault();
		}
		/// <summary>
		/// Joins orders to this system's service instance through the service order and keeps the
		/// orders active at `now`. An order is active when start_date is null or already reached
		/// and `now` is strictly before expire_date. It returns the earliest-expiring order that
		/// has quantity left. If none has any left, it returns the earliest active order, which
		/// DecrementOrder then takes below zero. Example: A expires in May with 0 left and B in
		/// June with 3 left, so B is chosen. If B also had 0, A would be chosen. With no active
		/// order it returns null.
		/// </summary>
		private TransactionOrder GetOrderForSystem(string systemId, DateTime now)
		{
			var result = from to in Context.transaction_order_tab
						 join si in Context.service_instance_tab on to.service_order_id equals si.service_order_id
						 where si.cloud_installation_id == systemId && (!to.start_date.HasValue || now >= to.start_date.Value) && now < to.expire_date
						 orderby to.expire_date
						 select to;

			TransactionOrder firstOrderWithOverlap = null;
			foreach (TransactionOrder to in result)
			{
				if (to.remaining_quantity > 0)
				{
					firstOrderWithOverlap = to;
					break;
				}
				if (firstOrderWithOverlap == null)
				{
					firstOrderWithOverlap = to;
				}
			}

			return firstOrderWithOverlap;


		}

		/// <summary>
		/// Uses one unit from the chosen order and returns true if at least one conflict happened
		/// along the way. With no active order nothing changes and false is returned. There is no
		/// retry limit: the loop ends only on a successful save, a null order, or an exception
		/// other than OptimisticConcurrencyException.
		/// </summary>
		public bool DecrementOrder(string systemId, DateTime now)
		{
			bool hasConflictOccured = false;
			while (true)
			{
				TransactionOrder to = GetOrderForSystem(systemId, now);
				if (to == null)
					break;
				to.remaining_quantity--;
				try
				{
					Context.SaveChanges();
					break;
				}
				catch (System.Data.OptimisticConcurrencyException)
				{
					hasConflictOccured = true;
					continue;
				}
				finally
				{
					// Detaching after every attempt makes the next GetOrderForSystem build a fresh
					// entity from current database values instead of reusing the stale tracked
					// one.
					Context.transaction_order_tab.Detach(to);
				}
			}
			return hasConflictOccured;
		}
		
		// Get Sum of remaining quantity
		public int RemainingQuantity(int serviceOrderId, DateTime now)
		{
			// The sum is taken in memory after ToList, so a service order with no active orders
			// yields 0.
			var orders = (from to in Context.transaction_order_tab where to.service_order_id == serviceOrderId && (!to.start_date.HasValue || now >= to.start_date.Value) && now < to.expire_date select to.remaining_quantity).ToList();
			return orders.Sum();
		}
		
		// Get Sum of ordered quantity
		public int OrderedQuantity(int serviceOrderId, DateTime now)
		{
			var orders = (from to in Context.transaction_order_tab where to.service_order_id == serviceOrderId && (!to.start_date.HasValue || now >= to.start_date.Value) && now < to.expire_date select to.ordered_quantity).ToList();
			return orders.Sum();
		}

		public void Delete(TransactionOrder instance)
		{
			// An id of 0 is filled in from the stored order with the same tx_order_id. If no such
			// row exists, FirstOrDefault returns null and reading service_order_id throws
			// NullReferenceException.
			if (instance.service_order_id == 0)
			{
				instance.service_order_id = (from to in Context.transaction_order_tab where to.tx_order_id == instance.tx_order_id select to).FirstOrDefault().service_order_id;
			}

			base.Delete(instance);
		}

		/// <summary>
		/// Because this hides the base Update with `new`, a call made through a
		/// CloudadminDataSource reference skips the service_order_id lookup.
		/// </summary>
		public new void Update(TransactionOrder instance)
		{
			if (instance.service_order_id == 0)
			{
				instance.service_order_id = (from to in Context.transaction_order_tab where to.tx_order_id == instance.tx_order_id select to).FirstOrDefault().service_order_id;
			}

			base.Update(instance);
		}

        public new void Insert(TransactionOrder instance)
        {
            // A new order starts with its full ordered quantity remaining.
            instance.remaining_quantity = instance.ordered_quantity;

            if (instance != null)
                Context.transaction_order_tab.AddObject(instance);
            
            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Detaching a failed insert stops the object from staying Added in the shared
                // context, where a later SaveChanges would try to write it again. The exception is
                // then rethrown.
                if (instance != null)
                    Context.transaction_order_tab.Detach(instance);

                throw;
            }
        }

		/// <summary>
		/// True when any order of the service order expires strictly after today, whatever its
		/// start_date.
		/// </summary>
		private bool HasValidServiceInstance(int serviceOrderId, DateTime today)
		{
			var orders = from to in Context.transaction_order_tab where to.expire_date > today && to.service_order_id == serviceOrderId select to;
			if (orders.Count() > 0)
				return true;
			else
				return false;
		}

	}

	/// <summary>
	/// Service instances link a service order to a system, identified by cloud_installation_id,
	/// which the transaction order queries join on.
	/// </summary>
	public class ServiceInstanceDataSource : CloudadminDataSource
	{
		public List<ServiceInstance> Select()
		{
			var old = Context.service_instance_tab.MergeOption;
			Context.service_instance_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				return (from si in Context.service_instance_tab orderby si.service_order_id, si.cloud_installation_id ascending select si).ToList();
			}
			finally { Context.service_instance_tab.MergeOption = old; }
		}

		public IEnumerable<ServiceInstance> Select(string cloudInstallationID)
		{
			var old = Context.service_instance_tab.MergeOption;
			Context.service_instance_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				return (from si in Context.service_instance_tab where si.cloud_installation_id == cloudInstallationID select si).ToList();
			}
			finally { Context.service_instance_tab.MergeOption = old; }
		}

		public IEnumerable<ServiceInstance> Select(int serviceOrderID)
		{
			var old = Context.service_instance_tab.MergeOption;
			Context.service_instance_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				return (from si in Context.service_instance_tab where si.service_order_id == serviceOrderID select si).ToList();
			}
			finally { Context.service_instance_tab.MergeOption = old; }
		}

		public ServiceInstance CloudConnectionSystem()
		{
			var old = Context.service_instance_tab.MergeOption;
			Context.service_instance_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				// The statuses are compared by enum member name, so stored service_instance_status
				// values must match those names exactly.
				string regPending = CloudAdminUtil.ServiceInstanceStatus.RegPending.ToString();
				string connected = CloudAdminUtil.ServiceInstanceStatus.Connected.ToString();
				// Of the instances that are RegPending or Connected, it returns the first by
				// service order and then installation id, or null if there are none.
				return (from si in Context.service_instance_tab where si.service_instance_status == regPending||si.service_instance_status==connected
						orderby si.service_order_id, si.cloud_installation_id ascending
						select si).FirstOrDefault();
			}
			finally { Context.service_instance_tab.MergeOption = old; }
		}

		public IEnumerable<ServiceInstance> SystemsHavingPendingDevices(int service_order_id)
		{
			string status = DeviceApprovalStatus.PendingApproval.ToString();
			var old = Context.service_instance_tab.MergeOption;
			Context.service_instance_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				var query = from si in Context.service_instance_tab
							join iadr in Context.instance_app_device_register_tab on si.service_instance_id equals iadr.service_instance_id
							where si.service_order_id == service_order_id && iadr.status == status
							select si;

				// The join yields one row per pending registration, and Distinct collapses an
				// instance that has several pending devices into a single entry.
				return query.Distinct().ToList();
			}
			finally { Context.service_instance_tab.MergeOption = old; }
		}

		public List<ServiceInstance> AllInstancesInSameServiceOrder(string systemID)
		{
			var old = Context.service_instance_tab.MergeOption;
			Context.service_instance_tab.MergeOption = MergeOption.NoTracking;
			try
			{
				// The self-join returns every instance sharing a service order with the instance
				// that has systemID, that instance included. An unknown id gives an empty list.
				var query = from si in Context.service_instance_tab
							join si2 in Context.service_instance_tab on si.service_order_id equals si2.service_order_id
							where si2.cloud_installation_id == systemID
							select si;

				return query.ToList();
			}
			finally { Context.service_instance_tab.MergeOption = old; }
		}

		public ServiceInstance Get(int serviceInstanceID)
		{
			return (from si in Context.service_instance_tab where si.service_instance_id == serviceInstanceID select si).FirstOrDefault();

		}

		public ServiceInstance Get(string systemID)
		{
			ServiceInstance si = (from t in Context.service_instance_tab where t.cloud_installation_id == systemID select t).FirstOrDefault();
			// Unlike Get(int), this detaches the result, so Exist(string) also leaves nothing
			// tracked.
			if (si != null)
				Context.Detach(si);
			return si;
		}

		public bool Exist(int serviceInstanceID)
		{
			return Get(serviceInstanceID) != null;
		}

		public bool Exist(string systemID)
		{
			return Get(systemID) != null;
		}

		public new void Update(ServiceInstance instance)
		{
			base.Update(instance);
		}

		public new void Delete(ServiceInstance instance)
		{
			base.Delete(instance);
		}

		public new void Insert(ServiceInstance instance)
		{
			base.Insert(instance);
			// Links are added only after base.Insert returns. If base.Insert throws, no
			// configurations are added.
			AddPublicAppConfigurations(instance);
		}

		public void Attach(ServiceInstance si)
		{
			Context.service_instance_tab.Attach(si);
		}

		/// <summary>
		/// Detaching in finally requires si to be tracked, as Attach makes it. SaveChanges writes
		/// every pending change in the shared context, not only those on si.
		/// </summary>
		public void Update2(ServiceInstance si)
		{
			try
			{
				Context.SaveChanges();
			}
			finally
			{
				Context.service_instance_tab.Detach(si);
			}
		}
		private void AddPublicAppConfigurations(ServiceInstance instance)
		{
			InstanceAppConfigurationDataSource iacds = new InstanceAppConfigurationDataSource();
			CloudAppVersionDataSource cavds = new CloudAppVersionDataSource();
			foreach (CloudAppVersion cav in cavds.Select())
			{
				// The comparison is exact and case-sensitive, and a null visibility simply does
				// not match.
				if ("Public".Equals(cav.visibility))
					iacds.AddAppVersionToInstance(cav, instance);
			}
		}
	}
}
