/*
 * Holds the continue prices and four lists of post-game packages (regular, discount, super and
 * discount super), all filled from one JSON config node. Update first reads the two prices,
 * keeping the current value for any missing key. It then rebuilds each list from its own
 * collection key, parsing every entry as a PostGamePackage. The getters return one package by
 * index and clamp any index past the end to the last entry.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Utils;


namespace TorreDor
{
    public class BoostsConfig : IBoostsConfig
    {
        private const string KEY_CLIMBER_CONTINUE_PRICE = "climberContinuePrice";
        private const string KEY_DISCOUNT_CLIMBER_CONTINUE_PRICE = "discountClimberContinuePrice";

        /// <summary>
        /// Starts at 10 from the constructor, and Update keeps that value unless the JSON supplies
        /// its own.
        /// </summary>
        public int climberContinuePrice
        {
            get; private set;
        }
        public int climberDiscountContinuePrice
        {
            get; private set;
        }
        private IList<PostGamePackage> _packages = new List<PostGamePackage>();
        private IList<PostGamePackage> _discountPackages = new List<PostGamePackage>();
        private IList<PostGamePackage> _packagesSuper = new List<PostGamePackage>();
        private IList<PostGamePackage> _discountPackagesSuper = new List<PostGamePackage>();

        public BoostsConfig()
        {
            climberContinuePrice = 10;
            climberDiscountContinuePrice = 4;
        }

        /// <summary>
        /// Each GetInt call passes the current value as its fallback, so a config without a price
        /// key leaves the earlier value, or the constructor default, in place.
        /// </summary>
        public void Update(JSONNode data)
        {
            climberContinuePrice = data.GetInt(KEY_CLIMBER_CONTINUE_PRICE, climberContinuePrice);
            climberDiscountContinuePrice = data.GetInt(KEY_DISCOUNT_CLIMBER_CONTINUE_PRICE, climberDiscountContinuePrice);

            InitPostGamePackages(data.GetCollection("postGamePackages"));
            InitDiscountPostGamePackages(data.GetCollection("postGamePackagesDiscount"));

            InitPostGamePackagesSuper(data.GetCollection("postGamePackagesSuper"));
            InitDiscountPostGamePackagesSuper(data.GetCollection("postGamePackagesDiscountSuper"));
        }

        /// <summary>
        /// The list is cleared before it is refilled, so each Update replaces the packages rather
        /// than appending to them. The three Init methods below follow the same pattern for their
        /// own list.
        /// </summary>
        private void InitDiscountPostGamePackages(IList<JSONNode> list)
        {
            _discountPackages.Clear();
            foreach (JSONNode node in list)
            {
                PostGamePackage package = new PostGamePackage();
                package.Update(node);
                _discountPackages.Add(package);
            }
        }

        private void InitDiscountPostGamePackagesSuper(IList<JSONNode> list)
        {
            _discountPackagesSuper.Clear();
            foreach (JSONNode node in list)
            {
                PostGamePackage package = new PostGamePackage();
                package.Update(node);
                _discountPackagesSuper.Add(package);
            }
        }

        private void InitPostGamePackages(IList<JSONNode> list)
        {
            _packages.Clear();
            foreach (JSONNode node in list)
            {
                PostGamePackage package = new PostGamePackage();
                package.Update(node);
                _packages.Add(package);
            }
        }

        private void InitPostGamePackagesSuper(IList<JSONNode> list)
        {
            _packagesSuper.Clear();
            foreach (JSONNode node in list)
            {
                PostGamePackage package = new PostGamePackage();
                package.Update(node);
                _packagesSuper.Add(package);
            }
        }

        /// <summary>
        /// Only the upper end is clamped. With 3 packages, index 5 becomes 2 and returns the last
        /// package. A negative index is not clamped, and an empty list gives Count - 1 = -1, so
        /// both cases throw ArgumentOutOfRangeException. The three getters below behave the same
        /// way on their own lists.
        /// </summary>
        public PostGamePackage GetDiscountPackage(int index)
        {
            index = Math.Min(index, _discountPackages.Count - 1);
            return _discountPackages[index];
        }

        public PostGamePackage GetPackage(int index)
        {
            index = Math.Min(index, _packages.Count - 1);
            return _packages[index];
        }

        public PostGamePackage GetDiscountPackageSuper(int index)
        {
            index = Math.Min(index, _discountPackagesSuper.Count - 1);
            return _discountPackagesSuper[index];
        }

        public PostGamePackage GetPackageSuper(int index)
        {
            index = Math.Min(index, _packagesSuper.Count - 1);
            return _packagesSuper[index];
        }
    }

    /// <summary>
    /// One post-game offer: a price, a number of moves and the boost types it grants.
    /// </summary>
    public class PostGamePackage : IUpdateable
    {
        public int price
        {
            get; set;
        }
        public int moves
        {
            get; set;
        }
        public IList<BoostType> boosts
        {
            get; set;
        }

        /// <summary>
        /// Replaces boosts with a new list on every call, so entries from an earlier parse never
        /// carry over. A missing price or moves becomes 0.
        /// </summary>
        public void Update(JSONNode data)
        {
            boosts = new List<BoostType>();
            price = data.GetInt("price", 0);
            moves = data.GetInt("moves", 0);
            JSONArray boostValues = data.GetCollection("boosts");
            for (int i = 0; i < boostValues.Count; i++)
            {
                // Each array element is read as a string and turned into a BoostType by
                // EnumUtils.ParseEnum.
                BoostType type = EnumUtils.ParseEnum<BoostType>(boostValues[i].AsString());
                boosts.Add(type);
            }

        }
    }
}
