// Stands in for AndroidX Fragment's FragmentActivity, FragmentManager and FragmentTransaction: transactions are
// executed on the UI thread after Commit (as Android does; ExecutePendingTransactions runs them at once), move the
// fragments to the activity's state, and are recorded on the back stack when AddToBackStack was called, so that
// PopBackStack undoes them. Host hooks: Fragments (the fragments added, in order) and the back stack entries.
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager _manager;

        public FragmentActivity() { }

        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => _manager ??= new FragmentManager(this);

        internal override void OnLifecycleState(int state) => SupportFragmentManager.MoveToState(state);
    }

    public interface IBackStackEntry
    {
        int Id { get; }
        string Name { get; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        private readonly FragmentActivity _activity;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<BackStackRecord> _backStack = new List<BackStackRecord>();
        private readonly Queue<Action> _pending = new Queue<Action>();
        private bool _executePosted;
        private int _nextBackStackId;

        internal FragmentManager(FragmentActivity activity) { _activity = activity; }

        internal int State { get; private set; }

        /// <summary>Host hook: the fragments added now, in the order added.</summary>
        public IReadOnlyList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        public IBackStackEntry GetBackStackEntryAt(int index) => _backStack[index];

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>
        /// Only the fragments added now are searched, while AndroidX also finds active fragments
        /// that a back stack transaction removed.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        internal int Enqueue(FragmentTransaction transaction)
        {
            var id = transaction.BackStackName != null || transaction.AddToBackStackCalled ? _nextBackStackId++ : -1;
            Schedule(() => Execute(transaction, id));
            return id;
        }

        private void Schedule(Action action)
        {
            lock (_pending) _pending.Enqueue(action);
            if (_executePosted) return;
            _executePosted = true;
            Looper.MainLooper.Post(_ => ExecutePendingTransactions(), null);
        }

        /// <summary>
        /// Neither the calling thread nor a call from inside a running transaction is checked here,
        /// while AndroidX throws IllegalStateException in both cases.
        /// </summary>
        public bool ExecutePendingTransactions()
        {
            var ran = false;
            while (true)
            {
                Action next;
                lock (_pending)
                {
                    _executePosted = false;
                    if (_pending.Count == 0) return ran;
                    next = _pending.Dequeue();
                }
                next();
                ran = true;
            }
        }

        private void Execute(FragmentTransaction transaction, int backStackId)
        {
            var undo = new List<Action>();
            foreach (var op in transaction.Ops)
            {
                switch (op.Kind)
                {
                    case OpKind.Add:
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        undo.Add(() => RemoveFragment(op.Fragment));
                        break;
                    case OpKind.Remove:
                        var removedContainer = op.Fragment.ContainerId;
                        var removedTag = op.Fragment.Tag;
                        RemoveFragment(op.Fragment);
                        undo.Add(() => AddFragment(op.Fragment, removedContainer, removedTag));
                        break;
                    case OpKind.Replace:
                        var replaced = _added.Where(f => f.ContainerId == op.ContainerId && op.ContainerId != 0).ToList();
                        foreach (var old in replaced) RemoveFragment(old);
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        undo.Add(() =>
                        {
                            RemoveFragment(op.Fragment);
                            foreach (var old in replaced) AddFragment(old, op.ContainerId, old.Tag);
                        });
                        break;
                }
            }
            if (backStackId >= 0) _backStack.Add(new BackStackRecord(backStackId, transaction.BackStackName, undo));
        }

        private void AddFragment(Fragment fragment, int containerId, string tag)
        {
            if (fragment is DialogFragment dialogFragment && containerId != 0) dialogFragment.ShowsDialog = false;
            fragment.ContainerId = containerId;
            fragment.Tag = tag;
            fragment.FragmentManager = this;
            _added.Add(fragment);
            MoveFragment(fragment, State);
        }

        private void RemoveFragment(Fragment fragment)
        {
            if (!_added.Remove(fragment)) return;
            // A removed fragment is always taken down to destroyed and detached, even when its
            // transaction is on the back stack. AndroidX then only destroys its view and keeps it
            // created until the entry is popped.
            MoveFragment(fragment, Fragment.Initializing);
            fragment.FragmentManager = null;
        }

        internal void MoveToState(int state)
        {
            State = state;
            foreach (var fragment in _added.ToList()) MoveFragment(fragment, state);
        }

        private void MoveFragment(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case Fragment.Initializing:
                        f.Activity = _activity;
                        f.OnAttach(_activity);
                        f.OnCreate(null);
                        f.State = Fragment.Created;
                        break;
                    case Fragment.Created:
                        var container = f.ContainerId != 0 ? _activity.FindViewById(f.ContainerId) as ViewGroup : null;
                        if (f.ContainerId != 0 && container == null)
                            throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + Android.Runtime.ResourceIdManager.GetName(f.ContainerId) + ") for fragment " + f);
                        f.CreateView(container);
                        f.State = Fragment.ViewCreated;
                        break;
                    case Fragment.ViewCreated:
                        f.OnStart();
                        (f as DialogFragment)?.ShowDialog();
                        f.State = Fragment.Started;
                        break;
                    case Fragment.Started:
                        f.OnResume();
                        f.State = Fragment.Resumed;
                        break;
                }
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case Fragment.Resumed:
                        f.OnPause();
                        f.State = Fragment.Started;
                        break;
                    case Fragment.Started:
                        f.OnStop();
                        f.State = Fragment.ViewCreated;
                        break;
                    case Fragment.ViewCreated:
                        f.DestroyView();
                        f.State = Fragment.Created;
                        break;
                    case Fragment.Created:
                        f.OnDestroy();
                        f.OnDetach();
                        f.Activity = null;
                        f.State = Fragment.Initializing;
                        break;
                }
            }
        }

        /// <summary>Undoes the topmost back stack entry (after the pending transactions).</summary>
        public void PopBackStack() => Schedule(() =>
        {
            if (_backStack.Count == 0) return;
            Pop(_backStack.Count - 1);
        });

        /// <summary>Undoes the entries above the one with <paramref name="id"/> (and that one too with PopBackStackInclusive).</summary>
        public void PopBackStack(int id, int flags) => Schedule(() =>
        {
            var index = _backStack.FindIndex(r => r.Id == id);
            if (index < 0) return;
            Pop((flags & PopBackStackInclusive) != 0 ? index : index + 1);
        });

        private void Pop(int downToIndex)
        {
            for (int i = _backStack.Count - 1; i >= downToIndex; i--)
            {
                var record = _backStack[i];
                _backStack.RemoveAt(i);
                for (int u = record.Undo.Count - 1; u >= 0; u--) record.Undo[u]();
            }
        }

        private sealed class BackStackRecord : IBackStackEntry
        {
            public BackStackRecord(int id, string name, List<Action> undo)
            {
                Id = id;
                Name = name;
                Undo = undo;
            }

            public int Id { get; }
            public string Name { get; }
            public List<Action> Undo { get; }
        }

        internal enum OpKind
        {
            Add,
            Remove,
            Replace
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitFragmentOpen = 4097;

        private readonly FragmentManager _manager;
        private bool _committed;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        internal List<(FragmentManager.OpKind Kind, Fragment Fragment, int ContainerId, string Tag)> Ops { get; } = new List<(FragmentManager.OpKind, Fragment, int, string)>();

        internal string BackStackName { get; private set; }

        internal bool AddToBackStackCalled { get; private set; }

        /// <summary>
        /// The transition is only stored, and no animation follows from it, unlike AndroidX.
        /// </summary>
        public int Transition { get; private set; }

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add((FragmentManager.OpKind.Add, fragment, containerViewId, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add((FragmentManager.OpKind.Replace, fragment, containerViewId, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Ops.Add((FragmentManager.OpKind.Remove, fragment, 0, null));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            AddToBackStackCalled = true;
            BackStackName = name;
            return this;
        }

        public FragmentTransaction SetTransition(int transit)
        {
            Transition = transit;
            return this;
        }

        /// <summary>Schedules the transaction; returns its back stack id (-1 when not added to the back stack).</summary>
        public int Commit()
        {
            // No check is made for a saved activity state, so this never throws where AndroidX's
            // Commit throws IllegalStateException after the state is saved, the case only
            // CommitAllowingStateLoss avoids there.
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            return _manager.Enqueue(this);
        }

        public int CommitAllowingStateLoss() => Commit();
    }
}
