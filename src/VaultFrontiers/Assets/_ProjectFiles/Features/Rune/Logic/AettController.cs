using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Rune.Data;

namespace ElleLia.VF.Rune.Logic
{
    /// <summary>
    /// Represents a controller and handler for rune aett scheme.
    /// </summary>
    public class AettController
    {
        /// <summary>
        /// Each aett holds eight runes. A rune's attached state is one bit of _attachMask, so a
        /// full aett is (1 &lt;&lt; 8) - 1 = 255.
        /// </summary>
        public static readonly int AETT_RUNES_COUNT = 8;

        private readonly RunesAettSchemeSO _scheme;
        /// <summary>
        /// Slots follow the order of the scheme's Runes list. A rune's slot index is also its bit
        /// position in _attachMask.
        /// </summary>
        private readonly UintID[] _runesIds = new UintID[AETT_RUNES_COUNT];

        private int _attachMask;
        /// <summary>
        /// Starts locked, so AddRune and RemoveRune refuse every change until Unlock is called.
        /// </summary>
        private bool _isLocked = true;
        /// <summary>
        /// Holds the last reported completion, so OnAettReplenish and OnAettDeplete fire only when
        /// the state flips, not on every add or remove.
        /// </summary>
        private bool _isCompleted;

        /// <summary>
        /// The scheme of runes Aett.
        /// </summary>
        public RunesAettSchemeSO Scheme =>
            _scheme;

        /// <summary>
        /// Indicates whether a Aett is complete (are all runes attached or not).
        /// </summary>
        public bool IsCompleted =>
            _isCompleted;

        /// <summary>
        /// Indicates whether a Aett is locked.
        /// </summary>
        public bool IsLocked =>
            _isLocked;

        /// <summary>
        /// Called when a rune was added to aett.
        /// </summary>
        public event Action<AettController, UintID> OnRuneAdded;

        /// <summary>
        /// Called when a rune was removed from aett.
        /// </summary>
        public event Action<AettController, UintID> OnRuneRemoved;

        /// <summary>
        /// Called when aett complete (are all runes attached or not).
        /// </summary>
        public event Action<AettController> OnAettReplenish;

        /// <summary>
        /// Called when aett deplete (are all runes attached or not).
        /// </summary>
        public event Action<AettController> OnAettDeplete;

        /// <summary>
        /// Called when aett locked or unlocked.
        /// </summary>
        public event Action<AettController> OnLockChanged;
        
        /// <summary>
        /// Called when all aetts unlocked.
        /// </summary>
        public event Action<AettController> OnFullyUnlocked;
        
        /// <summary>
        /// The scheme must list at least AETT_RUNES_COUNT runes. Only the first eight are read.
        /// </summary>
        public AettController(RunesAettSchemeSO p_aettScheme)
        {
            _scheme = p_aettScheme;

            for (int x = 0; x < AETT_RUNES_COUNT; x++)
            {
                RuneSchemeSO runeScheme = _scheme.Runes[x];
                _runesIds[x] = runeScheme.ElementID;
            }
        }

        /// <summary>
        /// Drops every subscriber, so no event of this aett reaches anyone afterwards.
        /// </summary>
        internal void Dispose()
        {
            OnRuneAdded = null;
            OnRuneRemoved = null;
            OnAettReplenish = null;
            OnAettDeplete = null;
            OnLockChanged = null;
            OnFullyUnlocked = null;
        }

        /// <summary>
        /// Lock aett, invoke <see cref="OnLockChanged"/>.
        /// </summary>
        public void Lock()
        {
            _isLocked = true;
            OnLockChanged?.Invoke(this);
        }

        /// <summary>
        /// Unlock aett, invoke <see cref="OnLockChanged"/>.
        /// </summary>
        public void Unlock()
        {
            _isLocked = false;
            OnLockChanged?.Invoke(this);
        }

        /// <summary>
        /// Only raises OnFullyUnlocked. Lock and completion state are left unchanged.
        /// </summary>
        public void FullyUnlock()
        {
            OnFullyUnlocked?.Invoke(this);
        }

        /// <summary>
        /// Returns a list of added runes identifiers.
        /// </summary>
        public List<UintID> GetAddedRunesIDs()
        {
            List<UintID> addedRunesIDs = new List<UintID>();
            
            // The result follows slot order. An ID listed twice in the scheme resolves to its
            // first slot, so it appears once per listing when that slot is attached.
            foreach (UintID runeId in _runesIds)
            {
                int runeIndex = GetRuneIndex(runeId);
                int attachFlag = 1 << runeIndex;
                
                if ((_attachMask & attachFlag) > 0)
                {
                    addedRunesIDs.Add(runeId);
                }
            }
            
            return addedRunesIDs;
        }

        /// <summary>
        /// Add a rune to aett's scheme. Invoke <see cref="OnRuneAdded"/>.
        /// </summary>
        /// <param name="p_runeScheme">Added rune.</param>
        /// <returns><c>true</c>, if added; otherwise <c>false</c>.</returns>
        public bool AddRune(RuneSchemeSO p_runeScheme)
        {
            return AddRune(p_runeScheme.ElementID);
        }

        /// <summary>
        /// Add a rune to aett's scheme. Invoke <see cref="OnRuneAdded"/>.
        /// </summary>
        /// <param name="p_runeId">Added rune.</param>
        /// <returns><c>true</c>, if added; otherwise <c>false</c>.</returns>
        public bool AddRune(UintID p_runeId)
        {
            // A locked aett rejects additions, including runes replayed from a save.
            if (_isLocked)
            {
                return false;
            }

            int runeIndex = GetRuneIndex(p_runeId);

            // Unknown IDs (index -1) and runes already attached return false and raise no event.
            if (runeIndex > -1 && !IsRuneAttached(runeIndex))
            {
                _attachMask |= 1 << runeIndex;

                // OnRuneAdded fires before the completion check, so listeners see the rune before
                // OnAettReplenish.
                OnRuneAdded?.Invoke(this, p_runeId);

                if (!_isCompleted && IsAllRunesAttached())
                {
                    _isCompleted = true;

                    OnAettReplenish?.Invoke(this);
                }

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Sets all eight bits at once. It ignores the lock and raises no OnRuneAdded per rune.
        /// OnAettReplenish fires even when the aett was already complete.
        /// </summary>
        public void AddAllRunes()
        {
            int fullRunesFlag = (1 << AETT_RUNES_COUNT) - 1;

            _attachMask = fullRunesFlag;
            _isCompleted = true;

            OnAettReplenish?.Invoke(this);
        }

        /// <summary>
        /// Remove a rune from aett's scheme. Invoke <see cref="OnRuneRemoved"/>.
        /// </summary>
        /// <param name="p_runeScheme">Removed rune.</param>
        /// <returns><c>true</c>, if removed; otherwise <c>false</c>.</returns>
        public bool RemoveRune(RuneSchemeSO p_runeScheme)
        {
            return RemoveRune(p_runeScheme.ElementID);
        }
        
        /// <summary>
        /// Remove a rune from aett's scheme. Invoke <see cref="OnRuneRemoved"/>.
        /// </summary>
        /// <param name="p_runeId">Removed rune.</param>
        /// <returns><c>true</c>, if removed; otherwise <c>false</c>.</returns>
        public bool RemoveRune(UintID p_runeId)
        {
            if (_isLocked)
            {
                return false;
            }
            
            int runeIndex = GetRuneIndex(p_runeId);

            if (runeIndex > -1 && IsRuneAttached(runeIndex))
            {
                // Clears only this rune's bit. Other attached runes are untouched.
                _attachMask &= ~(1 << runeIndex);

                OnRuneRemoved?.Invoke(this, p_runeId);

                // Only a complete aett can deplete. Removing from an incomplete one raises no
                // OnAettDeplete.
                if (_isCompleted && !IsAllRunesAttached())
                {
                    _isCompleted = false;

                    OnAettDeplete?.Invoke(this);
                }

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Checks whether a given rune belongs to the aett's scheme.
        /// </summary>
        /// <param name="p_runeScheme">Checking rune.</param>
        /// <returns><c>true</c>, if it belongs; otherwise <c>false</c>.</returns>
        public bool HasRune(RuneSchemeSO p_runeScheme)
        {
            return HasRune(p_runeScheme.ElementID);
        }
        
        /// <summary>
        /// Checks whether a given rune belongs to the aett's scheme.
        /// </summary>
        /// <param name="p_runeId">Checking rune.</param>
        /// <returns><c>true</c>, if it belongs; otherwise <c>false</c>.</returns>
        public bool HasRune(UintID p_runeId)
        {
            // Checks membership in the scheme only, not attached state or lock.
            foreach (UintID runeId in _runesIds)
            {
                if (runeId == p_runeId)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Checks a given rune attached or not.
        /// </summary>
        /// <param name="p_runeScheme">Checking rune.</param>
        /// <returns><c>true</c>, if attached; otherwise <c>false</c>.</returns>
        public bool HasRuneAttached(RuneSchemeSO p_runeScheme)
        {
            return HasRuneAttached(p_runeScheme.ElementID);
        }
        
        /// <summary>
        /// Checks a given rune attached or not.
        /// </summary>
        /// <param name="p_runeId">Checking rune.</param>
        /// <returns><c>true</c>, if attached; otherwise <c>false</c>.</returns>
        public bool HasRuneAttached(UintID p_runeId)
        {
            int runeIndex = GetRuneIndex(p_runeId);

            if (runeIndex <= -1)
            {
                return false;
            }

            return IsRuneAttached(runeIndex);
        }

        /// <summary>
        /// Linear search over the eight slots. Returns the first matching slot, or -1 when the ID
        /// is not in this aett.
        /// </summary>
        private int GetRuneIndex(UintID p_runeId)
        {
            for (int x = 0; x < _runesIds.Length; x++)
            {
                if (_runesIds[x] == p_runeId)
                {
                    return x;
                }
            }

            return -1;
        }

        private bool IsAllRunesAttached()
        {
            int allRunesAttachedMask = (1 << AETT_RUNES_COUNT) - 1;

            // Masking keeps only the eight rune bits in the comparison.
            return (_attachMask & allRunesAttachedMask) == allRunesAttachedMask;
        }

        private bool IsRuneAttached(int p_runeIndex)
        {
            int attachFlag = 1 << p_runeIndex;

            // p_runeIndex must be 0..7; callers reject -1 before calling.
            return (_attachMask & attachFlag) > 0;
        }
    }
}
