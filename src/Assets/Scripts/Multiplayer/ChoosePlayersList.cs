/*
 * Keeps the numbered player slots found under a transform in two linked lists: slots still free to
 * pick and slots already chosen, plus a cursor over the free ones. OnListMoveLeft and
 * OnListMoveRight move the cursor with wrap-around and carry the shown flag to the new slot.
 * OnChoose moves a slot to the chosen list. OnUnChoose returns it in ascending order of its
 * numeric name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer
{
    internal class ChoosePlayersList
    {
        /// <summary>
        /// Slots already taken; it starts empty and only OnChoose adds to it.
        /// </summary>
        private LinkedList<ChoosePlayerUnit> chooses = new LinkedList<ChoosePlayerUnit>();
        private LinkedList<ChoosePlayerUnit> playersChoose = new LinkedList<ChoosePlayerUnit>();
        private LinkedListNode<ChoosePlayerUnit> currentChoose;

        public ChoosePlayersList(UnityEngine.Transform t)
        {
            // Only children named with one or two digits are used, sorted as numbers, so "10"
            // comes after "2" rather than before it.
            foreach (var g in Utils.ToList(t)
                .Where(c => Regex.IsMatch(c.name, "^[0-9]{1,2}$"))
                .OrderBy(c => int.Parse(c.name)).ToList())
            {
                this.playersChoose.AddLast(new ChoosePlayerUnit(g));
            }

            this.currentChoose = this.playersChoose.First;
        }
        

        /// <summary>
        /// меняет активность текущего CHOOSE, в зоне выбора на экране, чтобы потом можно было показывать выбранных игроков в другом месте
        /// </summary>
        public bool active
        {
            get
            {
                return this.currentChoose.Value.showOnView;
            }
            set
            {
                this.currentChoose.Value.showOnView = value;
            }
        }

        /// <summary>
        /// текущий выбранный
        /// </summary>
        public ChoosePlayerUnit selected
        {
            get
            {
                return this.currentChoose.Value;
            }
        }

        /// <summary>
        /// добавить в выбранных
        /// </summary>
        public void OnChoose(ChoosePlayerUnit unit)
        {
            if (this.selected == unit) return;
            // When the cursor sits on a slot equal by Compare, it steps right first so it does not
            // stay on a node that is about to leave this list.
            if(selected.Compare(unit)) OnListMoveRight();
            var curr = this.playersChoose.First;

            do
            {
                if (curr.Value.Compare(unit))
                {
                    playersChoose.Remove(curr);
                    // The node itself is moved between lists, so OnUnChoose can relink the same
                    // node later.
                    this.chooses.AddLast(curr);
                    break;
                }
                curr = curr.Next;
            }
            while (curr != null);
        }

        public void OnUnChoose(ChoosePlayerUnit unit)
        {
            var curr = this.chooses.First;
            for (; curr != null; curr = curr.Next)
            {
                if (curr.Value.Compare(unit))
                {
                    this.chooses.Remove(curr);
                    break;
                }
            }

            if (curr == null) return;
            var first = this.playersChoose.First;
            int index, index2;
            // A slot whose name is not a number is taken out of the chosen list and not put back.
            if (!int.TryParse(curr.Value.name, out index)) return;

            do
            {
                if (!int.TryParse(first.Value.name, out index2)) break;

                // Inserts before the first free slot whose number is equal or greater. For free
                // slots 1,2,5 and returning 3, 1-3 and 2-3 fail and 5-3=2 passes, giving 1,2,3,5.
                if ((index2 - index) > -1)
                {
                    this.playersChoose.AddBefore(first, curr);
                    return;
                }
                first = first.Next;
            }
            while (first != null);

            // Reached when every free slot is smaller or one fails to parse, so the slot goes to
            // the end.
            this.playersChoose.AddLast(curr);
        }

        public void OnListMoveLeft()
        {
            // The shown flag is read and cleared on the old slot, then applied to the new one, so
            // only the slot under the cursor keeps it.
            var isActive = this.active;
            this.active = false;

            if (this.currentChoose.Previous == null)
            {
                this.currentChoose = this.playersChoose.Last;
            }
            else
            {
                this.currentChoose = this.currentChoose.Previous;
            }

            this.active = isActive;
        }

        public void OnListMoveRight()
        {
            var isActive = this.active;
            this.active = false;

            if (this.currentChoose.Next == null)
            {
                this.currentChoose = this.playersChoose.First;
            }
            else
            {
                this.currentChoose = this.currentChoose.Next;
            }

            this.active = isActive;
        }
    }
}
