/*
 * Static customer operations, each forwarding to a newly created CustomerDbAdapter on
 * Constants.MySqlConnection and returning its awaited result. Lookups pass back the adapter's
 * Customer or list as it comes, and write operations turn the adapter's integer result into a
 * bool.
 */
using System;
using System.Collections.Generic;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using MySql.Data.MySqlClient;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public class CustomersModule
    {
        public static async Task<Customer> GetLastCreatedCustomer()
        {
            return await new CustomerDbAdapter(Constants.MySqlConnection).GetLastCreated();
        }

        public static async Task<Customer> GetCustomerById(int customerId)
        {
            return await new CustomerDbAdapter(Constants.MySqlConnection).GetCustomerById(customerId);
        }

        public static async Task<Customer> GetCustomerByNumberCartName(string customerNumberCartName)
        {
            return await new CustomerDbAdapter(Constants.MySqlConnection)
                .GetCustomerByNumberCartName(customerNumberCartName);
        }

        public static async Task<Customer> GetCustomerByNumber(string customerNumber)
        {
            return await new CustomerDbAdapter(Constants.MySqlConnection)
                .GetCustomerByNumber(customerNumber);
        }

        public static async Task<Customer> GetCustomerByCard(string customerCard)
        {
            return await new CustomerDbAdapter(Constants.MySqlConnection)
                .GetCustomerByCard(customerCard);
        }

        public static async Task<List<Customer>> GetAllCustomers()
        {
            return await new CustomerDbAdapter(Constants.MySqlConnection).GetAllCustomers();
        }


        /// <summary>
        /// A CustomerId of 0 marks a customer that is not yet stored: it gets a creation stamp and
        /// is inserted. Any other id is updated in place.
        /// </summary>
        public static async Task<bool> SaveCustomer(Customer customer)
        {
            if (customer.CustomerId == 0)
            {
                // The stamp is milliseconds since the epoch, taken from local DateTime.Now and
                // written onto the passed object before the insert.
                customer.CustomerCreationDate = DateUtility.ToMillisecondEpoch(DateTime.Now);
                // Success here means a result of zero or more, unlike CustomerToImageModule, which
                // needs a result above zero. An insert or update that reports 0 therefore still
                // counts as true.
                return (await new CustomerDbAdapter(Constants.MySqlConnection).InsertCustomer(customer)) >= 0;
            }


            return (await new CustomerDbAdapter(Constants.MySqlConnection).UpdateCustomer(customer)) >= 0;
        }

        /// <summary>
        /// Uses the same &gt;= 0 rule, so a delete result of 0 yields true.
        /// </summary>
        public static async Task<bool> DeleteCustomer(Customer customer)
        {
            return (await new CustomerDbAdapter(Constants.MySqlConnection)
                .DeleteCustomer(customer)) >= 0;
        }

        public static async Task<int> GetCustomerCount()
        {
            return await new CustomerDbAdapter(Constants.MySqlConnection).GetRowCount();
        }

     
    }
}
