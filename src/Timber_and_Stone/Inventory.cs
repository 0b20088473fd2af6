/*
 * Tracks item counts keyed by resource index, plus a separate count of requested items per index.
 * Add, Remove and Clear invalidate a cached total weight that getWeight rebuilds lazily from each
 * resource's mass. Enumeration turns each index into its Resource component through
 * ResourceManager. getSaveLine writes both maps into one char-encoded line, which loadSaveLine
 * parses back, adding to whatever is already held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Timber_and_Stone {
    public class Inventory : IEnumerable<KeyValuePair<Resource, int>>{
        /// <summary>
        /// Only positive counts are stored: Add ignores zero and Remove drops a key when it reaches
        /// zero, so Count is the number of distinct resources held.
        /// </summary>
        private Dictionary<int, int> inventory = new Dictionary<int, int>();

        public Inventory(){
            requested = new Dictionary<int, int>();
        }

        IEnumerator IEnumerable.GetEnumerator(){
            return GetEnumerator();
        }

        public Dictionary<int, int> requested {get; protected set;}

        public int Count{
            get { return inventory.Count; }
        }
        public bool IsReadOnly{
            get { return false; }
        }

        public void Add(Resource id, int qty){ Add(id.resourceIndex, qty); }
        public void Add(int id, int qty){
            // A negative quantity throws; zero returns early without touching the weight cache or
            // creating an entry.
            if(qty < 0){ throw new ArgumentException("Quantity is less then zero"); }
            if(qty == 0){ return; }
            weight = null;
            int num;
            if(inventory.TryGetValue(id, out num)){
                inventory[id] = num + qty;
            }
            else {
                inventory[id] = qty;
            }
        }
        /// <summary>
        /// The cached weight is reset here.
        /// </summary>
        public void Clear(){
            weight = null;
            inventory.Clear();
        }
        /// <summary>
        /// Throws before writing if the entries don't fit from arrayIndex onward. Each entry is
        /// built through the enumerator, so its Resource comes from ResourceManager.
        /// </summary>
        public void CopyTo(KeyValuePair<Resource, int>[] arr, int arrayIndex){
            if(arr == null){
                throw new ArgumentNullException("array is null.");
            }

            if(arrayIndex < 0){
                throw new ArgumentOutOfRangeException("arrayIndex is less than 0.");
            }

            if(inventory.Count > arr.Length - arrayIndex){
                throw new ArithmeticException("The number of elements in the inventory is greater than the available space from arrayIndex to the end of the destination array.");
            }

            foreach(KeyValuePair<Resource, int> kv in this){
                arr[arrayIndex++] = kv;
            }
        }
        /// <summary>
        /// True when at least one of the listed ids is held in any quantity; an empty list gives
        /// false.
        /// </summary>
        public bool Contains(List<int> resourceList){
            foreach(int id in resourceList){
                if(Contains( id )){
                    return true;
                }
            }
            return false;
        }
        public bool Contains(Resource id){ return Contains(id.resourceIndex, 1); }
        public bool Contains(Resource id, int qty){
            return Contains(id.resourceIndex, qty); }
        public bool Contains(int id){ return Contains(id, 1); }
        public bool Contains(int id, int qty){
            int num;
            if(inventory.TryGetValue(id, out num) && num >= qty){
                return true;
            }
            return false;
        }
        public bool Remove(Resource id){ return Remove(id.resourceIndex, 1); }
        public bool Remove(Resource id, int qty){
            return Remove(id.resourceIndex, qty); }
        public bool Remove(int id){ return Remove(id, 1); }
        /// <summary>
        /// Fails without changing anything when the id is absent or fewer than qty are held.
        /// </summary>
        public bool Remove(int id, int qty){
            int num;
            if(inventory.TryGetValue(id, out num) && num >= qty){
                weight = null;
                num -= qty;
                if(num == 0){
                    inventory.Remove(id);
                }
                else {
                    inventory[id] = num;
                }
                return true;
            }
            return false;
        }

        public int Quantity(Resource id){
            return Quantity(id.resourceIndex); }
        public int Quantity(int id){
            int num;
            if(inventory.TryGetValue(id, out num)){
                return num;
            }
            return 0;
        }

        public IEnumerator<KeyValuePair<Resource, int>> GetEnumerator(){
            foreach(KeyValuePair<int, int> kv in inventory){
                yield return new KeyValuePair<Resource, int>(
                    AManager<ResourceManager>.getInstance().resourceObjects[kv.Key].GetComponent<Resource>(), kv.Value);
            }
        }

        //Weight System
        private float? weight;
        /// <summary>
        /// Sums mass times count for each entry and keeps the total until the next change. For
        /// example, 3 of mass 2 and 1 of mass 5 give 11.
        /// </summary>
        public float getWeight(){
            if(!weight.HasValue){
                weight = 0;

                foreach(KeyValuePair<int, int> kv in inventory){
                    Resource resource = AManager<ResourceManager>.getInstance().resourceObjects[kv.Key].GetComponent<Resource>();
                    weight += resource.mass * kv.Value;
                }
            }
            return weight.Value;
        }
        
        //Requested
        public void addRequestedItem(int itemID){
            if(!requested.ContainsKey(itemID)){
                requested[itemID] = 1;
            }
            else {
                requested[itemID]++;
            }
        }
        /// <summary>
        /// Decrements the request count and drops the entry at zero; ids never requested are
        /// ignored.
        /// </summary>
        public void removeRequestedItem(int itemID){
            if(requested.ContainsKey(itemID)){
                requested[itemID]--;
                if(requested[itemID] <= 0){
                    requested.Remove(itemID);
                }
            }
        }
        /// <summary>
        /// Returns a copy, so callers can change it without affecting the pending requests.
        /// </summary>
        public Dictionary<int, int>getRequestedList(){
            return new Dictionary<int, int>( requested );
        }

        /// <summary>
        /// Writes request entries, a '-' entry, then held entries, joined by '|'. Each entry is two
        /// chars whose codes are id + 128 and count + 128, so requests {5:2} and items {7:3} give
        /// 133,130 | - | 135,131. For non-negative values, the codes stay above the ASCII range and
        /// cannot clash with ',', '|' or '-'.
        /// </summary>
        public string getSaveLine(){
            List<string> inventoryList = new List<string>();
            foreach(KeyValuePair<int,int> item in requested){
                if(item.Value < 1){
                    continue;
                }
                inventoryList.Add( Convert.ToChar(item.Key + 128) + "," + Convert.ToChar(item.Value + 128) );
            }
            inventoryList.Add("-");
            foreach(KeyValuePair<int,int> kv in inventory){
                if(kv.Value < 1){
                    continue;
                }
                inventoryList.Add( Convert.ToChar(kv.Key + 128) + "," + Convert.ToChar(kv.Value + 128) );
            }
            string saveLine = string.Empty;
            for(int i = 0; i < inventoryList.Count; i++){
                saveLine += inventoryList[i];
                if(i < inventoryList.Count - 1){
                    saveLine += "|";
                }
            }
            return saveLine;
        }
        /// <summary>
        /// Splitting on '-' leaves a trailing '|' on the request part and a leading one on the item
        /// part; the empty-piece checks skip those. Requests are replayed with one addRequestedItem
        /// call per unit. Held items go through Add after counts of zero or less are skipped.
        /// </summary>
        public void loadSaveLine(string line){
            string[] items = line.Split('-');
            if(items[0] != string.Empty){
                string[] itemData = items[0].Split('|');
                for(int i = 0; i < itemData.Length; i++){
                    if(itemData[i] == string.Empty){ continue; }
                    string[] itemInfo = itemData[i].Split(',');
                    if(itemInfo[0] == string.Empty || itemInfo[1] == string.Empty){ continue; }
                    int itemID = Convert.ToInt32( itemInfo[0][0] ) - 128;
                    int itemQty = Convert.ToInt32( itemInfo[1][0] ) - 128;
                    for(int j = 0; j < itemQty; j++){
                        addRequestedItem( itemID );
                    }
                }
            }
            if(items[1] != string.Empty){
                string[] itemData = items[1].Split('|');
                for(int i = 0; i < itemData.Length; i++){
                    if(itemData[i] == string.Empty){ continue; }
                    string[] itemInfo = itemData[i].Split(',');
                    if(itemInfo[0] == string.Empty || itemInfo[1] == string.Empty){ continue; }
                    int itemID = Convert.ToInt32( itemInfo[0][0] ) - 128;
                    int itemQty = Convert.ToInt32( itemInfo[1][0] ) - 128;
                    if(itemQty <= 0){ continue; }
                    Add( itemID, itemQty );
                }
            }
        }
    }
}
