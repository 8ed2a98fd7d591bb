/*
 * Item is a base tree node that carries an identity, an owner ID, a name, a position, role-based
 * visibility and editability, and its own sets of error and warning types. Child nodes are kept in
 * `siblings`. Adding or inserting a child sets the child's Parent and pushes this node's OwnerID
 * down through the child's subtree. Most persisted setters mark the item modified, and that flag
 * climbs to every ancestor. Adding or clearing an error or warning raises HasErrors or HasWarnings
 * here and on each ancestor. Reparenting calls ParentIDChange, refreshes error and warning state
 * on the old and new chains, and cascades through descendants so each one rechecks hardware
 * connectivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TelleVel.Models.Enums;
using TelleVel.Models.Interfaces;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.Models
{
    [Serializable]
    public class Item : HardwareConnectivityPropertyChangedPublisher, INamedUniqueData, ITreeNode<Item>
    {
        private Guid uniqueID;
        private Guid ownerID;
        private bool isSelected;
        private int positionNo;
        private string name;
        private UserRoles accessibility;
        private UserRoles editability;
        private bool isEditable = true;
        private bool isVisible = true;

        /// <summary>
        /// Holds this node's direct children in order; the indexer, Siblings, GetByID and the error
        /// checks all read this list. Several walks also require child.Parent == this, so a listed
        /// node whose Parent points elsewhere is skipped there.
        /// </summary>
        protected readonly List<Item> siblings = new List<Item>();
        /// <summary>
        /// Each set is used as its own lock object. Duplicates collapse, so adding the same type
        /// twice counts as one change.
        /// </summary>
        protected readonly HashSet<ZenneTraErrorType> zenneTraErrors = new HashSet<ZenneTraErrorType>();
        protected readonly HashSet<ZenneTraWarningType> zenneTraWarnings = new HashSet<ZenneTraWarningType>();
        protected bool isModified;
        protected Item parent = null;

        /// <summary>
        /// Every new instance gets a fresh Guid and starts as its own owner until AddTreeNode or
        /// SetOwnerID replaces that. Because ownerID moves from Guid.Empty to the new ID, the
        /// OwnerID setter already marks a fresh item modified.
        /// </summary>
        protected Item()
        {
            uniqueID = Guid.NewGuid();
            OwnerID = ID;
            ClassVersion = 1;
        }

        [XmlElement]
        public Guid ID
        {
            get => uniqueID;
            // Goes through SetID so that UniqueIDChanged tells the children; changing the ID does
            // not set IsModified.
            set => SetID(value);
        }

        [XmlElement]
        public Guid OwnerID
        {
            get => ownerID;
            set
            {
                // Only a real change marks the item modified, which also marks every ancestor; no
                // PropertyChanged event is raised for OwnerID itself.
                if (ownerID != value)
                {
                    ownerID = value;
                    IsModified = true;
                }
            }
        }

        [XmlElement]
        public string Name 
        { 
            get => name;
            // Set raises PropertyChanged for Name and marks the item modified only when the value
            // differs.
            set => Set(ref name, value); 
        }

        [XmlElement]
        public int PositionNo
        {
            get => positionNo;
            set
            {
                if (positionNo != value)
                {
                    positionNo = value;
                    IsModified = true;
                }
            }
        }

        [XmlElement]
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    IsModified = true;
                }
            }
        }

        [XmlElement]
        public bool IsEditable
        {
            get => isEditable;
            set
            {
                // Unlike the other persisted properties, this raises PropertyChanged on every
                // assignment, even an unchanged one, and never touches IsModified.
                isEditable = value;
                RaisePropertyChanged(nameof(IsEditable));
            }
        }
        [XmlElement]
        public UserRoles Accessibility
        {
            get => accessibility;
            set
            {
                if (accessibility != value)
                {
                    accessibility = value;
                    IsModified = true;
                }
            }
        }

        [XmlElement]
        public UserRoles Editability
        {
            get => editability;
            set
            {
                if (editability != value)
                {
                    editability = value;
                    IsModified = true;
                }
            }
        }

        [XmlElement]
        public int ObjectVersion { get; set; }

        [XmlIgnore]
        public virtual bool IsModified
        {
            get => isModified;
            set
            {
                // Only a transition to true is passed to the parent, so the flag climbs until it
                // meets an ancestor that is already modified, where SetProperty reports no change
                // and the chain stops. Setting false clears only this node. Example: leaf C under
                // B under A, all clean; setting C true marks B, then A.
                if (SetProperty(ref isModified, value) && value
                    && Parent is Item item)
                {
                    item.IsModified = true;
                }
            }
        }


        [XmlIgnore]
        public virtual bool HasErrors
        {
            // Recomputed on every read by walking the whole subtree, so its cost grows with the
            // tree size.
            get => HasLocalErrors || CheckChildrenForErrors();
        }

        [XmlIgnore]
        public virtual bool HasLocalErrors
        {
            get => zenneTraErrors.Count > 0;
        }

        [XmlIgnore]
        public virtual bool HasWarnings
        {
            get => HasLocalWarnings || CheckChildrenForWarnings();
        }
        [XmlIgnore]
        public virtual bool HasLocalWarnings
        {
            get => zenneTraWarnings.Count > 0;
        }

        /// <summary>
        /// Set to 1 by the constructor and excluded from XML, so a deserialized item gets its value
        /// from the constructor, not from the file.
        /// </summary>
        [XmlIgnore]
        public int ClassVersion { get; set; }

        [XmlIgnore]
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        [System.Runtime.CompilerServices.IndexerName("Node")]
        [XmlIgnore]
        public ITreeNode<Item> this[int index]
        {
            get
            {
                // Indexes the child list directly, so an index outside 0..Count-1 throws
                // ArgumentOutOfRangeException.
                return siblings[index];
            }
        }

        [XmlIgnore]
        public ITreeNode<Item> Parent
        {
            get => parent;
            set
            {
                // Acts only when the reference changes. ParentIDChange is called only when the IDs
                // differ, with Guid.Empty standing for "no parent", so swapping in a different
                // object with the same ID skips that hook.
                if (!Object.ReferenceEquals(value, parent))
                {
                    Guid prevID = parent != null ? parent.ID : Guid.Empty;
                    Guid newParentID = value != null ? value.ID : Guid.Empty;
                    if (!prevID.Equals(newParentID))
                    {
                        ParentIDChange(prevID, newParentID);
                    }
                    Item oldParent = parent;
                    // A value that is not an Item is stored as null, which detaches the node.
                    parent = value as Item;
                    // Raising the notifications on this node climbs the new ancestor chain. The
                    // calls on the old parent then refresh its chain, so both branches recompute
                    // HasErrors and HasWarnings.
                    OnChildHasErrorsChanged();
                    OnChildHasWarningsChanged();
                    if (oldParent != null)
                    {
                        oldParent.OnChildHasErrorsChanged();
                        oldParent.OnChildHasWarningsChanged();
                    }
                    // Runs after the field is updated, so descendants that react to the change
                    // already see the new ancestor chain.
                    OnParentChanged();
                    RaisePropertyChanged(nameof(Parent));
                }
            }
        }

        [XmlIgnore]
        public List<ITreeNode<Item>> Path
        {
            get
            {
                // Lists nodes from this one up to the root. Example: for C under B under A, the
                // list is [C, B, A].
                List<ITreeNode<Item>> path = new List<ITreeNode<Item>>();
                for (ITreeNode<Item> node = this; node != null; node = node.Parent)
                {
                    path.Add(node);
                }
                return path;
            }
        }

        [XmlIgnore]
        public IReadOnlyList<ITreeNode<Item>> Siblings
        {
            get => siblings;
        }

        public override void RemoveSubscribers(bool outsideContextOnly)
        {
            // Recurses only into children that still point back here. Copying first keeps the loop
            // valid even if the list changes during the calls.
            List<Item> siblingsCopy = siblings.Where(s => s.Parent == this).ToList();
            foreach (var child in siblingsCopy)
            {
                child.RemoveSubscribers(outsideContextOnly);
            }
            base.RemoveSubscribers(outsideContextOnly);
        }

        public override IList<object> CreateListOfContextObjects()
        {
            IList<object> list = base.CreateListOfContextObjects();
            Item node = this;
            // Climbs to the root first, so the context list covers the entire tree, not just this
            // subtree.
            while (node.parent != null)
            {
                node = node.parent;
            }
            BuildTreeNodeContextObjectsList(list, node);
            return list;
        }

        [XmlIgnore]
        public object Container => Parent;

        public virtual void SetID(Guid newID)
        {
            // Assigning the same ID does nothing; otherwise UniqueIDChanged receives the old ID so
            // children can re-key themselves.
            if (!uniqueID.Equals(newID))
            {
                Guid previousID = uniqueID;
                uniqueID = newID;
                UniqueIDChanged(previousID);
            }
        }

        public void ResetID()
        {
            SetID(Guid.NewGuid());
        }

        public virtual void UniqueIDChanged(Guid previousID)
        {
            // Each direct child is told its parent ID moved from previousID to the new one. The
            // base ParentIDChange is empty, so only overrides do anything.
            List<ITreeNode<Item>> descendants = Siblings.Where(s => s.Parent == this).ToList();
            descendants.ForEach(c => c.ParentIDChange(previousID, uniqueID));
        }

        public virtual void PlaceObjectInContainer(IContainedObject containedObject)
        {
            // Rejects any contained object that is not a tree node, throwing ArgumentException,
            // and then adds it like AddTreeNode.
            if (!(containedObject is ITreeNode<Item> baseItem))
            {
                throw new ArgumentException(Properties.Resources.Item_PlaceObjectInContainer_The_object_is_not_a_tree_node_);
            }
            AddTreeNode(baseItem);
        }

        public virtual void AddTreeNode(ITreeNode<Item> node)
        {
            // The node is appended before its Parent is set, so when the Parent setter raises
            // HasErrors and HasWarnings on this node, the new child is already included.
            // SetOwnerID then stamps this owner on the child's whole subtree.
            siblings.Add(node as Item);
            node.Parent = this;
            node.SetOwnerID(OwnerID);
            RaisePropertyChanged(nameof(Siblings));
        }

        public virtual void InsertTreeNode(int index, ITreeNode<Item> node)
        {
            // An index at or past the end appends through AddTreeNode. The Parent and OwnerID
            // lines below then run again; the Parent assignment has no effect because the
            // reference is unchanged. A negative index makes List.Insert throw.
            if (index < siblings.Count)
            {
                siblings.Insert(index, node as Item);
            }
            else
            {
                AddTreeNode(node);
            }
            node.Parent = this;
            node.SetOwnerID(OwnerID);
            RaisePropertyChanged(nameof(Siblings));
        }

        public void RemoveTreeNode(ITreeNode<Item> node)
        {
            // The node is removed from the list before it is detached, so the error and warning
            // refresh that the Parent setter triggers on this node no longer counts it. Its
            // subscribers are then removed with outsideContextOnly set.
            siblings.Remove(node as Item);
            RaisePropertyChanged(nameof(Siblings));
            node.Parent = null;
            node.RemoveSubscribers(true);
        }

        public void RemoveTreeNode(Guid id)
        {
            // Searches only the direct children by ID and hands the result to the node overload.
            ITreeNode<Item> internalItem = siblings.Find(n => n.ID == id);
            RemoveTreeNode(internalItem);
        }

        public void RemoveTreeNode(int index)
        {
            // Removes only the list entry: the child keeps Parent pointing here and keeps its
            // subscribers. An index at or past Count is ignored.
            if (index < siblings.Count)
            {
                siblings.RemoveAt(index);
                RaisePropertyChanged(nameof(HasErrors));
                RaisePropertyChanged(nameof(Siblings));
            }
        }

        public void MoveTreeNode(int sourceIndex, int destIndex)
        {
            if (sourceIndex != destIndex)
            {
                // Because the index overload of RemoveTreeNode leaves item.Parent unchanged, the
                // later insert leaves Parent alone too. A move therefore fires no ParentIDChange
                // or OnParentChanged.
                ITreeNode<Item> item = this[sourceIndex];
                RemoveTreeNode(sourceIndex);
                // destIndex refers to positions after the removal. Example: [A,B,C] with
                // MoveTreeNode(0,5) removes A, clamps 5 to 2 and appends, giving [B,C,A];
                // MoveTreeNode(0,1) gives [B,A,C].
                if (destIndex > Siblings.Count)
                {
                    destIndex = Siblings.Count;
                }
                InsertTreeNode(destIndex, item);
            }
        }

        public void MoveTreeNode(ITreeNode<Item> node, int destIndex)
        {
            // A node that is not a child gives index -1, and the indexer then throws
            // ArgumentOutOfRangeException.
            MoveTreeNode(siblings.IndexOf(node as Item), destIndex);
        }

        public virtual void MoveItem(int sourceIndex, int destIndex)
        {
            MoveTreeNode(sourceIndex, destIndex);
        }

        public virtual void MoveItem(ITreeNode<Item> node, int destIndex)
        {
            // Calls MoveTreeNode directly, so an override of the index-based MoveItem is not
            // reached through this overload.
            MoveTreeNode(siblings.IndexOf(node as Item), destIndex);
        }


        public ITreeNode<Item> GetSiblingByID(Guid id)
        {
            // Looks only at direct children and returns null when no child matches.
            return siblings.Find(n => n.ID == id);
        }

        public ITreeNode<Item> GetByID(Guid id)
        {
            // Depth-first pre-order search of the subtree: this node, then each child's subtree in
            // list order. It returns the first match or null.
            if (ID == id)
            {
                return this;
            }
            ITreeNode<Item> ret = null;
            foreach (var node in Siblings)
            {
                ret = node.GetByID(id);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }

        public List<ParentChildRelationshipEntity> GetChildrenRelationships(Guid structureID, Guid parentID)
        {
            List<ParentChildRelationshipEntity> childrenRelationships = new List<ParentChildRelationshipEntity>();
            foreach (var node in Siblings)
            {
                // Each child reports this node's ID as its parent; only the entry for the starting
                // node uses the parentID passed in. The list is post-order. Example: root R with
                // child C, called with (S, P), gives [{S,R,C}, {S,P,R}].
                childrenRelationships.AddRange(node.GetChildrenRelationships(structureID, ID));
            }
            childrenRelationships.Add(new ParentChildRelationshipEntity() { StructureID = structureID, ParentID = parentID, ChildID = ID });
            return childrenRelationships;
        }

        /// <summary>
        /// Empty hook, called from the Parent setter and from UniqueIDChanged.
        /// </summary>
        public virtual void ParentIDChange(Guid oldParentID, Guid newParentID)
        {
        }

        public virtual Item Clone(Item item = null, bool newID = false)
        {
            // Callers must supply the target instance. Only identity, detachment and the access
            // and visibility flags are copied here. OwnerID becomes Guid.Empty, which marks the
            // clone modified.
            if (newID)
            {
                item.ResetID();
            }
            else
            {
                item.SetID(ID);
            }
            item.OwnerID = Guid.Empty;
            item.Parent = null;
            item.Accessibility = Accessibility;
            item.Editability = Editability;
            item.IsVisible = IsVisible;
            item.IsEditable = IsEditable;
            return item;
        }

        public virtual Item Migrate(List<ParentChildRelationshipEntity> relations, IReadOnlyList<INode<Item>> nodes)
        {
            // The base type needs no migration and returns itself unchanged.
            return this;
        }
        public virtual void SetOwnerID(Guid ownerID)
        {
            OwnerID = ownerID;
            // Recurses through every listed child, without the Parent check used elsewhere.
            foreach (var node in Siblings)
            {
                node.SetOwnerID(ownerID);
            }
        }

        public void SetVisibility(UserRoles userRole, bool hide = false)
        {
            // A role compares at or below Accessibility in the UserRoles enum order to be visible;
            // hide forces the item to be hidden whatever the role.
            IsVisible = hide ? false : userRole <= Accessibility ? true : false;
        }

        public void SetEditability(UserRoles userRole, bool readOnly = false)
        {
            // The same rule as SetVisibility, applied to Editability; readOnly forces the item to
            // be non-editable.
            IsEditable = readOnly ? false : userRole <= Editability ? true : false;
        }

        public string GetFullPath()
        {
            string name = Name;
            // Each step wraps the current text with the ancestor's name first, using the resource
            // format string, so the result reads from the root down to this node.
            for (var parent = (Item)Parent; parent != null; parent = (Item)parent.Parent)
            {
                name = string.Format(Properties.Resources.Item_GetFullPath__0___1_, parent.Name, name);
            }
            return name;
        }

        public bool Select(Guid id)
        {
            // Sets the flag only on this node, true exactly when the IDs match; it does not search
            // children.
            IsSelected = ID == id;
            return IsSelected;
        }

        public void SetError(ZenneTraErrorType errorType)
        {
            SetErrors(new ZenneTraErrorType[] { errorType });
        }

        public void SetWarning(ZenneTraWarningType warningType)
        {
            SetWarnings(new ZenneTraWarningType[] { warningType });
        }

        public void SetErrors(IEnumerable<ZenneTraErrorType> errorTypes)
        {
            // setChanged becomes true if at least one type was new. Notifications are raised after
            // the lock is released, and only when the set actually grew.
            bool setChanged = false;
            lock (zenneTraErrors)
            {
                foreach (ZenneTraErrorType error in errorTypes)
                {
                    setChanged |= zenneTraErrors.Add(error);
                }
            }
            if (setChanged)
            {
                RaisePropertyChanged(nameof(HasLocalErrors));
                OnChildHasErrorsChanged();
            }
        }

        public void SetWarnings(IEnumerable<ZenneTraWarningType> warningTypes)
        {
            bool setChanged = false;
            lock (zenneTraWarnings)
            {
                foreach (ZenneTraWarningType warning in warningTypes)
                {
                    setChanged |= zenneTraWarnings.Add(warning);
                }
            }
            if (setChanged)
            {
                RaisePropertyChanged(nameof(HasLocalWarnings));
                OnChildHasWarningsChanged();
            }
        }

        public IReadOnlyList<ZenneTraErrorType> GetErrors()
        {
            lock (zenneTraErrors)
            {
                // Returns a copy taken under the lock, so later changes to the set do not affect
                // it.
                return zenneTraErrors.ToList();
            }
        }

        public bool HasLocalError(ZenneTraErrorType errorType)
        {
            lock (zenneTraErrors)
            {
                return zenneTraErrors.Contains(errorType);
            }
        }

        public bool HasLocalWarning(ZenneTraWarningType warningType)
        {
            lock (zenneTraWarnings)
            {
                return zenneTraWarnings.Contains(warningType);
            }
        }

        public IReadOnlyList<ZenneTraWarningType> GetWarnings()
        {
            lock (zenneTraWarnings)
            {
                return zenneTraWarnings.ToList();
            }
        }

        public void ClearError(ZenneTraErrorType errorType)
        {
            ClearErrors(new ZenneTraErrorType[] { errorType });
        }

        public void ClearWarning(ZenneTraWarningType warningType)
        {
            ClearWarnings(new ZenneTraWarningType[] { warningType });
        }

        public void ClearErrors(IEnumerable<ZenneTraErrorType> errorTypes)
        {
            bool setChanged;
            lock (zenneTraErrors)
            {
                // Overlaps is checked first so that nothing is raised when none of the given types
                // are present; errorTypes is enumerated twice, by Overlaps and by ExceptWith.
                setChanged = zenneTraErrors.Overlaps(errorTypes);
                if (setChanged)
                {
                    zenneTraErrors.ExceptWith(errorTypes);
                }
            }
            if (setChanged)
            {
                RaisePropertyChanged(nameof(HasLocalErrors));
                OnChildHasErrorsChanged();
            }
        }

        public void ClearAllErrors()
        {
            bool setChanged;
            lock (zenneTraErrors)
            {
                // Notifications fire only if the set held something before it was cleared.
                setChanged = zenneTraErrors.Count > 0;
                zenneTraErrors.Clear();
            }
            if (setChanged)
            {
                RaisePropertyChanged(nameof(HasLocalErrors));
                OnChildHasErrorsChanged();
            }
        }

        public void ClearWarnings(IEnumerable<ZenneTraWarningType> warningTypes)
        {
            bool setChanged;
            lock (zenneTraWarnings)
            {
                setChanged = zenneTraWarnings.Overlaps(warningTypes);
                if (setChanged)
                {
                    zenneTraWarnings.ExceptWith(warningTypes);
                }
            }
            if (setChanged)
            {
                RaisePropertyChanged(nameof(HasLocalWarnings));
                OnChildHasWarningsChanged();
            }
        }

        public void ClearAllWarnings()
        {
            bool setChanged;
            lock (zenneTraWarnings)
            {
                setChanged = zenneTraWarnings.Count > 0;
                zenneTraWarnings.Clear();
            }
            if (setChanged)
            {
                RaisePropertyChanged(nameof(HasLocalWarnings));
                OnChildHasWarningsChanged();
            }
        }

        /// <summary>
        /// Checks every listed child recursively, without checking the child's Parent.
        /// </summary>
        public bool CheckChildrenForErrors() => siblings.Any(x => x.HasErrors);

        public bool CheckChildrenForWarnings() => siblings.Any(x => x.HasWarnings);

        public List<ZenneTraErrorType> CollectTreeErrors()
        {
            // One set is shared by the whole walk, so a type reported by several nodes appears
            // once; the list order is not defined.
            HashSet<ZenneTraErrorType> errorSet = new HashSet<ZenneTraErrorType>();
            CollectErrors(errorSet);
            return errorSet.ToList();
        }

        public List<ZenneTraWarningType> CollectTreeWarnings()
        {
            HashSet<ZenneTraWarningType> warningSet = new HashSet<ZenneTraWarningType>();
            CollectWarnings(warningSet);
            return warningSet.ToList();
        }

        internal override bool Dispose(bool disposing)
        {
            // A second dispose returns false at once. Children are disposed and detached before
            // this node's base cleanup runs.
            if (Disposed) return false;
            if (disposing)
            {
                DisposeChilds(this, disposing);
            }
            return base.Dispose(disposing);
        }

        protected static void DisposeChilds(ITreeNode<Item> treeNode, bool disposing)
        {
            // All children are disposed first and only then detached through RemoveTreeNode, so
            // the list is not changed while the dispose loop runs. Publishers get the internal
            // Dispose(bool); any other node gets its public Dispose.
            List<ITreeNode<Item>> descendants = treeNode.Siblings.Where(s => (s.Parent == treeNode) && (s != null)).ToList();
            if (descendants.Count > 0)
            {
                descendants.ForEach(c =>
                {
                    if (c is PropertyChangedPublisher p)
                    {
                        p.Dispose(disposing);
                    } 
                    else
                    {
                        c.Dispose();
                    }
                });
                descendants.ForEach(c => treeNode.RemoveTreeNode(c));
            }
        }

        protected static void BuildTreeNodeContextObjectsList(IList<object> contextObjects, ITreeNode<Item> treeNode)
        {
            // The IndexOf checks keep each node in the list once. Because IndexOf is a linear
            // scan, the walk costs roughly the square of the tree size.
            if (contextObjects.IndexOf(treeNode) < 0) contextObjects.Add(treeNode);
            IEnumerable<ITreeNode<Item>> descendants = treeNode.Siblings.Where(s => s.Parent == treeNode);
            foreach (var node in descendants)
            {
                if (node != null && contextObjects.IndexOf(node) < 0)
                {
                    contextObjects.Add(node);
                    BuildTreeNodeContextObjectsList(contextObjects, node);
                }
            }
        }

        protected bool SetModifyingProperty<T>(ref T field, T newValue = default, SetPropertyFlag setPropertyFlag = SetPropertyFlag.RaisePropertyChanged, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // IsModified is assigned only on a real change while the item is still clean, so the
            // propagation to ancestors is not repeated.
            bool isChanged = SetProperty(ref field, newValue, setPropertyFlag, propertyName);
            if (isChanged && !isModified)
            {
                IsModified = true;
            }
            return isChanged;
        }

        protected bool Set<T>(ref T field, T newValue = default, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            return SetModifyingProperty(ref field, newValue, SetPropertyFlag.RaisePropertyChanged, propertyName);
        }

        protected override IHardwareConnectivityHolder LookupHardwareConnectivityHolder()
        {
            // The holder found by the base comes first; otherwise the nearest ancestor that
            // implements IHardwareConnectivityHolder is used, or null if there is none.
            IHardwareConnectivityHolder holder = base.LookupHardwareConnectivityHolder();
            if (holder == null)
            {
                for (ITreeNode<Item> node = Parent; node != null; node = node.Parent)
                {
                    holder = node as IHardwareConnectivityHolder;
                    if (holder != null)
                    {
                        break;
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Maintains hash of existing tree errors.
        /// Every derived class that creates errors should implement it.
        /// Ancestor's implementation should first be invoked to avoid code duplication.
        /// </summary>
        /// <param name="errorSet">Destination HashSet for tree errors. Don't create new instance of the HashSet in the method body!</param>
        protected virtual void CollectErrors(HashSet<ZenneTraErrorType> errorSet)
        {
            lock (zenneTraErrors)
            {
                // The union is taken under this node's lock; children are then visited with their
                // own locks, whatever their Parent.
                errorSet.UnionWith(zenneTraErrors);
            }
            siblings.ForEach(x => x.CollectErrors(errorSet));
        }

        /// <summary>
        /// Maintains hash of existing tree warnings.
        /// Every derived class that creates warnings should implement it.
        /// Ancestor's implementation should first be invoked to avoid code duplication.
        /// </summary>
        /// <param name="warningSet">Destination HashSet for tree warnings. Don't create new instance of the HashSet in the method body!</param>
        protected virtual void CollectWarnings(HashSet<ZenneTraWarningType> warningSet)
        {
            lock (zenneTraWarnings)
            {
                warningSet.UnionWith(zenneTraWarnings);
            }
            siblings.ForEach(x => x.CollectWarnings(warningSet));
        }

        protected virtual void OnParentChanged()
        {
            // The whole subtree is told its path changed before connectivity is rechecked here and
            // cascaded to the descendants.
            OnPathToRootChanged();
            HandleParentsChanged();
        }

        protected virtual void OnGrandParentChanged()
        {
            HandleParentsChanged();
        }

        protected virtual void HandleParentsChanged()
        {
            CheckForHardwareConnectivityChanged();
            // Only children that still point back here are told their grandparent changed, and
            // each passes it on through its own HandleParentsChanged.
            List<Item> descendants = siblings.Where(s => (s.Parent == this)).ToList();
            descendants.ForEach(c => c.OnGrandParentChanged());
        }

        protected virtual void OnPathToRootChanged()
        {
            // Recurses through every listed child, whatever its Parent.
            siblings.ForEach(x => x.OnPathToRootChanged());
        }

        protected virtual void OnChildHasErrorsChanged()
        {
            // Climbs the parent field to the root, raising HasErrors at each level so every
            // ancestor's aggregate is re-read.
            RaisePropertyChanged(nameof(HasErrors));
            if (parent != null)
            {
                parent.OnChildHasErrorsChanged();
            }
        }

        protected virtual void OnChildHasWarningsChanged()
        {
            // Mirrors the error notification: raises HasWarnings here and on each ancestor up to
            // the root.
            RaisePropertyChanged(nameof(HasWarnings));
            if (parent != null)
            {
                parent.OnChildHasWarningsChanged();
            }
        }
    }

}
