/*
 * Holds the mobile UI settings: preset amount buttons, a maximum amount, receipt saving, a running
 * total, the recorded payment transactions and a nested mail agent section. Each transaction lists
 * goods, and each good names an AmountButton and a count. GetPaymentTransactionsAsDictionary adds
 * those counts up per button. AmountButton compares by Name and Amount, so buttons rebuilt by Set
 * or read back from XML still match as dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace QUALARA.Configuration.App.Sections
{
    public class MobileUIConfiguration : IConfigurationSection
    {
        /// <summary>
        /// The lists and the mail agent section must exist before SetDefault. SetDefault clears
        /// AmountButtons without a null check and resets the mail agent in place.
        /// </summary>
        public MobileUIConfiguration()
        {
            AmountButtons = new List<AmountButton>();

            MailAgentConfiguration = new MailAgentConfiguration();
            PaymentTransactions = new List<PaymentTransaction>();
            SetDefault();
        }

        [XmlIgnore]
        public List<AmountButton> AmountButtons { get; set; }
        /// <summary>
        /// XmlSerializer writes the buttons through this array under the element name
        /// AmountButtons, since the list itself is ignored. The getter hands out a fresh array. The
        /// setter replaces the list only when a non-null array arrives.
        /// </summary>
        [XmlArray("AmountButtons")]
        public AmountButton[] DummyAmountButtons
        {
            get { return AmountButtons.ToArray(); }
            set { if (value != null) { AmountButtons = new List<AmountButton>(value); } }
        }


        public double MaxAmount { get; set; }

        public bool SaveReceipts { get; set; }
        public double CurrentTotlas { get; set; }

        public List<PaymentTransaction> PaymentTransactions { get; set; }

        public MailAgentConfiguration MailAgentConfiguration { get; set; }

        public void SetDefault()
        {
            AmountButtons.Clear();
            AmountButtons.AddRange(new List<AmountButton>{
                new AmountButton("Bratwurst + Brötchen", "2.60"),
                new AmountButton("Bratwurst + Pommes", "4.30"),
                new AmountButton("Currywurst + Brötchen","2.90"),
                new AmountButton("Currywurst + Pommes","4.60"),
                new AmountButton("Pommes", "2.00"),
                new AmountButton("Cola, Fanta, Sprite", "1.50"),
                new AmountButton("Apfelschorle","1.50"),
                new AmountButton("Wasser","1.50"),
                new AmountButton("Kaffee","1.20"),
                new AmountButton("Red Bull Energy", "2.00"),
                new AmountButton("Monster Energy","2.50"),
                new AmountButton("Currysauce extra","0.30")
            });

            MaxAmount = 20;

            SaveReceipts = true;
            CurrentTotlas = 0;

            PaymentTransactions?.Clear();

            MailAgentConfiguration.SetDefault();

        }
        /// <summary>
        /// Rebuilds each button as a new AmountButton. PaymentTransactions becomes a new list
        /// holding the same transaction objects as copy, or an empty list when copy has none.
        /// </summary>
        public void Set(MobileUIConfiguration copy)
        {
            AmountButtons = copy.AmountButtons.Select(b => new AmountButton(b.Name, b.Amount)).ToList();

            MaxAmount = copy.MaxAmount;

            SaveReceipts = copy.SaveReceipts;
            CurrentTotlas = copy.CurrentTotlas;

            PaymentTransactions = copy.PaymentTransactions?.ToList() ?? new List<PaymentTransaction>();

            MailAgentConfiguration.Set(copy.MailAgentConfiguration);
        }

        /// <summary>
        /// Example: two transactions with 1 and 2 of a button named Pommes at 2.00 produce one key
        /// with count 3, even if the two goods hold different but equal AmountButton objects. No
        /// transactions give an empty dictionary.
        /// </summary>
        public Dictionary<AmountButton, int> GetPaymentTransactionsAsDictionary()
        {
            var dict = new Dictionary<AmountButton, int>();
            foreach (var trans in PaymentTransactions)
            {
                foreach (var goods in trans.ListOfGoods)
                {
                    if (dict.ContainsKey(goods.AmountButton))
                    {
                        dict[goods.AmountButton] += goods.Count;
                    }
                    else
                    {
                        dict.Add(goods.AmountButton, goods.Count);
                    }
                }
            }
            return dict;
        }

    }

    public class AmountButton
    {
        public AmountButton()
        {
            Name = "";
            Amount = "";
        }
        public AmountButton(string name, string amount)
        {
            Name = name;
            Amount = amount;
        }

        public override bool Equals(Object obj)
        {
            return this.Name == (obj as AmountButton).Name && this.Amount == (obj as AmountButton).Amount;
        }

        /// <summary>
        /// Mixes both fields that Equals compares, as (13 * 7 + hash(Name)) * 7 + hash(Amount), so
        /// equal buttons hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = (hash * 7) + Name.GetHashCode();
            hash = (hash * 7) + Amount.GetHashCode();
            return hash;
        }

        public string Name { get; set; }
        public string Amount { get; set; }
    }

    public class PaymentTransaction
    {
        public PaymentTransaction()
        {
            ListOfGoods = new List<Good>();
        }

        public int ReceiptNumber { get; set; }
        public List<Good> ListOfGoods { get; set; }
    }

    public class Good
    {
        public AmountButton AmountButton { get; set; }
        public int Count { get; set; }

        public Good() { }
    }
}
