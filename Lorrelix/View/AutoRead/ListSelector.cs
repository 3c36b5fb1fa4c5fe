/*
 * Keeps a list of items sorted in ascending order, along with a cursor into it. Min and Max read
 * the two ends of the list, and Value reads the item at the cursor. Next and Prev move the cursor
 * one step and stop at the ends. For example, {5,1,3} is sorted to {1,3,5}; then Next, Next, Next
 * gives 3, 5, 5, and Prev gives 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorrelix.View.AutoRead {
    public class ListSelector<T> {
        /// <summary>
        /// Holds the list passed to Items, sorted in place rather than copied, so the caller's list
        /// is reordered as well.
        /// </summary>
        private List<T> _Items;
        //現在指しているポインタを保持
        private int pointer;

        public ListSelector() {

        }

        //aリストをセット。リストをセットするときは,以下をイニシャライザで定義する必要あり
        public List<T> Items {
            get => _Items;
            // The value must not be null, and T must work with the default comparer for Sort.
            // Resetting the pointer makes Value return the smallest item.
            set {
                _Items = value;
                _Items.Sort();
                pointer = 0;
            }
        }

        //Minプロパティ…一番小さい値を返します
        public T Min {
            get {
                if (_Items == null) return default(T);
                if (_Items.Count < 1) return default(T);
                return _Items[0];
            }
        }

        //Maxプロパティ…一番大きい値を返します
        public T Max {
            get {
                if (_Items == null) return default(T);
                if (_Items.Count < 1) return default(T);
                return _Items[_Items.Count - 1];
            }
        }

        //Valueプロパティ…指し示しているポインタの値を返します
        public T Value {
            get {
                if (_Items == null) return default(T);
                if (_Items.Count < 1) return default(T);
                return _Items[pointer];
            }
        }

        //Nextプロパティ…指し示しているポインタを次へ進める。次にポインタが指し示す要素を戻り値として返します。次の要素がない場合はそのままポインタが指す値を返します
        public T Next {
            get {
                if (_Items == null) return default(T);
                pointer++;
                // On an empty list this clamp sets the pointer to -1, so the count check that
                // follows must return before the list is indexed.
                if (pointer >= _Items.Count) pointer = _Items.Count - 1;
                if (_Items.Count == 0) return default(T);
                return _Items[pointer];
            }
        }

        //Prevプロパティ…ポインタを前へ戻す。ポインタが指す要素を戻り値として返します。ポインタが示す値が0より小さくなる場合は、0を指し示します
        public T Prev {
            get {
                if (_Items == null) return default(T);
                pointer--;
                if (pointer < 0) pointer = 0;
                if (_Items.Count == 0) return default(T);
                return _Items[pointer];
            }
        }
    }
}
