using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Utility
{
    /// <summary>
    /// Base for an item requirement tree. It is either a single Item or an ItemList of nested
    /// choices.
    /// </summary>
    public abstract class AItemList
    {
        public bool complete;//this could just be property of an array we build, altho i suppose if I were to allow people to return skeleton arrays this would be necessary.

        protected AItemList() { }
        /// <summary>
        /// A bare int converts to a single Item, so item ids can be passed wherever a list is
        /// expected.
        /// </summary>
        public static implicit operator AItemList(int Value) { return new Item(Value); }
    }

    public class ItemList : AItemList
    {
        public enum Mode
        {
            /// <summary>
            /// Task will return the first item avaliable
            /// </summary>
            Any,
            /// <summary>
            /// Task will return all listed items in a single invocation.
            /// </summary>
            All,
            /// <summary>
            /// Task will move to the next call if possible.
            /// </summary>
            Optional,
            /// <summary>
            /// Task will recurse until this is filled. ONLY ONE CAN BE USED AT ONCE
            /// </summary>
            Fill
        }

        public Mode mode;
        public List<AItemList> choices { get; private set; }

        public ItemList(Mode m) { mode = m; choices = new List<AItemList>(); }
        /// <summary>
        /// This replaces the empty list the chained constructor made with a copy of the collection.
        /// </summary>
        public ItemList(Mode m, IEnumerable<AItemList> collection) : this(m) { choices = new List<AItemList>(collection); }
        public ItemList(Mode m, params AItemList[] list) : this(m) { choices = new List<AItemList>(list); }
        /// <summary>
        /// Each id is wrapped in its own Item, keeping the given order.
        /// </summary>
        public ItemList(Mode m, params int[] list) : this(m) { choices = new List<AItemList>(list.Length); foreach (int i in list) { choices.Add(new Item(i)); } }

        //Static constructors that allow you to call ItemList.Any(1, 2, 3) etc.
        public static ItemList Any(params AItemList[] list) { return new ItemList(Mode.Any, list); }
        public static ItemList Any(params int[] list) { return new ItemList(Mode.Any, list); }
        public static ItemList All(params AItemList[] list) { return new ItemList(Mode.All, list); }
        public static ItemList All(params int[] list) { return new ItemList(Mode.All, list); }
        public static ItemList Optional(params AItemList[] list) { return new ItemList(Mode.Optional, list); }
        public static ItemList Optional(params int[] list) { return new ItemList(Mode.Optional, list); }
        public static ItemList Fill(params AItemList[] list) { return new ItemList(Mode.Fill, list); }
        public static ItemList Fill(params int[] list) { return new ItemList(Mode.Fill, list); }
    }

    //a special case of item. Specifies only one item.
    public class Item : AItemList
    {
        public int item { get; protected set; }

        public Item(int id) { item = id;  }

        protected Resource _resource;
        /// <summary>
        /// The lookup happens on first access and is cached afterwards. It needs the resource
        /// manager to have an object at this id, or the index throws.
        /// </summary>
        public Resource resource
        {
            get
            {
                if (_resource == null)
                {
                    _resource = AManager<ResourceManager>.getInstance().resourceObjects[item].GetComponent<Resource>();
                }
                return _resource;
            }
        }
    }
}
