/*
 * Runs a shop checkout game in which each sale brings in a customer carrying priced items. The
 * player types the items' total on the cash register, takes the customer's payment, then moves
 * money from the drawer into a change zone until the change is right. After that the payment flies
 * into the drawer and the change flies to the customer. SaleRoutine is a coroutine that drives
 * these steps in a fixed order. Event handlers from the register and from touchable items update
 * shared fields (amounts, goodChange, moneyPutAside, wrongFlagDuration), and the per-frame waiting
 * loops poll those fields to decide when a step is done. CreateSale restarts the whole sequence;
 * ComputeConfig, the debug trigger and the inspector all call it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using TalreLin.School.Activities.Customer_Quiz.Currency;
using TalreLin.School.Activities.Customer_Quiz.CashRegister;
using TalreLin.School.Activities.Customer_Quiz.Currency.api;
using TalreLin.School.Activities.Customer_Quiz.Settings;
using TalreLin.School.Core.Layouts;
using TalreLin.School.Core.Progression;
using TalreLin.School.Utilities;
using UnityEngine.Serialization;
using VALROVIA.Core.Math;
using Zenject;
using UnityEngine;
using TalreLin.School.Core.Activities.Quiz;

namespace TalreLin.School.Activities.Customer_Quiz
{
    /// <summary>
    /// The generic argument is the config type that ComputeConfig receives; it is stored in
    /// customerQuizConfig and read when items and payments are chosen.
    /// </summary>
    public class CustomerQuiz : ActivityQuizController<CustomerQuizConfig>
    {
        [Inject]
        private VALROVIA.Glocalization.LocaleManager localeManager;
        [Inject]
        private IInstantiator instantiator;
        /// <summary>
        /// Serialized fallback currency: StartInternal replaces it with an asset loaded from
        /// Resources, and keeps this one only when that load returns null.
        /// </summary>
        [Header("Dependencies")]
        [SerializeField]
        private Currency.Currency currency;
        [SerializeField]
        private Currency.Currency euroCurrency;
        [SerializeField]
        private CashRegister.CashRegister cashRegister;
        [SerializeField]
        private ItemSettings itemSettings;
        [SerializeField]
        private List<Customer> customerPrefabs;
        [SerializeField]
        private Transform customerMoneyDropZone;
        [SerializeField]
        private Transform customerChangeDropZone;
        [SerializeField]
        private Transform sellerArm;
        [SerializeField]
        private Transform root;
        /// <summary>
        /// Seconds without a keypad action, while the total is being typed, before the numeric pad
        /// blinks again; compared against cashRegisterInactivityElapsed.
        /// </summary>
        [SerializeField]
        private float cashRegisterInactivityDurationThreshold; //in seconds

        /// <summary>
        /// When set, items are random and the payment is the items' total plus 5 to 14; otherwise
        /// both come from customerQuizConfig.
        /// </summary>
        [SerializeField]
        private bool freeMode;
        [SerializeField]
        private MoneyGameSoundSettings soundSettings;

        /// <summary>
        /// Extra touch area over the customer's money, active only while AnimatePayment waits for
        /// the player to take the payment.
        /// </summary>
        [SerializeField]
        private Touchable moneyDropClickZone;
        /// <summary>
        /// Touch area that is active only during AnimateUntilGoodChangeAmount, where a click or
        /// drag start on it acts as pressing Return.
        /// </summary>
        [SerializeField]
        private Touchable changeDropClickZone;

        /// <summary>
        /// Prefab of the previous customer, which CreateNewCustomer avoids picking twice in a row
        /// when more than one prefab exists.
        /// </summary>
        private Customer lastCustomerPrefab;
        private Customer customer;
        private List<Item> customerItems = new List<Item>();
        /// <summary>
        /// Money the customer hands over. It is filled in AnimatePayment and cleared once it has
        /// gone into the drawer, so a non-empty list when the customer leaves means the money is
        /// returned to them.
        /// </summary>
        private List<CurrencyItem> customerCurrencyItems = new List<CurrencyItem>();
        /// <summary>
        /// Local scale each currency item had before it moved into the change zone, keyed by its
        /// GameObject; it is restored when the item goes back into a drawer box.
        /// </summary>
        private Dictionary<GameObject, Vector3> itemScaleMap = new Dictionary<GameObject, Vector3>();
        /// <summary>
        /// amountItems is the sum of item prices, amountChange the value in the change zone at the
        /// last check, amountCustomer what the customer paid, and amountCashRegister the last
        /// amount confirmed with Return.
        /// </summary>
        private float amountItems;
        private float amountChange;
        private float amountCustomer;
        private float amountCashRegister;
        /// <summary>
        /// Set by any touch on the customer's money or its click zone; ends the wait in
        /// AnimatePayment.
        /// </summary>
        private bool moneyPutAside = false;

        /// <summary>
        /// Seconds left before the wrong flag closes by itself. It is 3 after a wrong Return,
        /// counted down by the waiting loops, and 0 when no wrong flag is pending.
        /// </summary>
        private float wrongFlagDuration;

        /// <summary>
        /// Elapsed time and randomly drawn period, 2 to 4 seconds, between changes of the
        /// customer's body pose.
        /// </summary>
        private float customerElapsedBodyState;
        private float customerDurationBodyState;

        /// <summary>
        /// Same pair of timer and period for the register's idle eye blinks.
        /// </summary>
        private float cashRegisterElapsedBlinking;
        private float cashRegisterDurationBlinking;
        
        private float cashRegisterInactivityElapsed;

        /// <summary>
        /// Slot the dragged item held in the change zone when the drag began, or -1 if it came from
        /// elsewhere; a drop back into the zone restores that slot.
        /// </summary>
        private int currencyItemChangeDropZoneLastIndex;
        
        /// <summary>
        /// True until the first ComputeConfig call, which delays the first sale by 2.5 seconds.
        /// </summary>
        private bool first = true;

        [Header("Debug")]
        public bool createCustomerTrigger;
        
        /// <summary>
        /// Item that follows the pointer, set at drag start and cleared at drag end.
        /// </summary>
        private CurrencyItem currencyItemDrag;
        /// <summary>
        /// Set at drag start when the item leaves a gap in the change zone, that is, when it was
        /// not the last child. A drop outside the zone then re-lays out the remaining items.
        /// </summary>
        private bool needsUpdateLayout;

        /// <summary>
        /// Set by OnReturnActionedForChange when the change is correct; this ends the loop in
        /// AnimateUntilGoodChangeAmount.
        /// </summary>
        private bool goodChange = false;
        private CustomerQuizConfig customerQuizConfig;

        /// <summary>
        /// Stores the round's config and starts a sale. The first call waits 2.5 seconds through
        /// Invoke; later calls start at once and replace any sale in progress, because CreateSale
        /// stops the running routine.
        /// </summary>
        public override void ComputeConfig(CustomerQuizConfig config)
        {
            base.ComputeConfig(config);
            this.customerQuizConfig = config;

            if (first)
            {
                first = false;
                Invoke(nameof(CreateSale), 2.5f);
            }
            else
            {
                CreateSale();
            }
        }

        /// <summary>
        /// Picks the currency from the UI locale, initializes the cash register with it, and scales
        /// the scene to the screen ratio.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            var oldCurrency = currency;

            System.Globalization.RegionInfo localeRegion = new System.Globalization.RegionInfo((string) localeManager.CurrentLocaleUI);
            // Loads a Currency asset from a Resources path built from the ISO code that
            // GetIsoCurrencySymbol returns.
            currency = Resources.Load<Currency.Currency>("Currency/Currency_" + GetIsoCurrencySymbol(localeRegion));

            if (currency == null)
            {
                currency = oldCurrency;
            }

            // If both the loaded asset and the serialized fallback are missing, the register is
            // not initialized and only an error is logged.
            if (currency)
            {
                cashRegister.Initialize(currency);
            }
            else
            {
                Debug.LogError("Currency asset not found", this);
            }

            Camera cam = Camera.main;
            // Scales root by the camera aspect divided by 16:9, so a 16:9 screen gives 1 and a 4:3
            // screen gives 1.333 / 1.778 ≈ 0.75.
            root.localScale = Vector3.one * cam.aspect / (16f / 9f);
            
            // Both click zones start hidden and are shown only during the payment and change
            // steps.
            moneyDropClickZone.gameObject.SetActive(false);
            changeDropClickZone.gameObject.SetActive(false);
            // Subscribed once here and never removed in CreateSale, so the key sounds stay active
            // across every sale.
            cashRegister.KeyActionedBlockingRegardless += OnKeyActionedBlockingRegardless;
        }

        /// <summary>
        /// Returns "NOK" when the lowercased culture name of the UI locale contains "no", and "EUR"
        /// otherwise; the region's own ISO symbol read on the first line is overwritten before it
        /// is returned.
        /// </summary>
        private string GetIsoCurrencySymbol(System.Globalization.RegionInfo regionInfo)
        {
            string result = regionInfo.ISOCurrencySymbol;
            result = "EUR";
            if (localeManager.CurrentLocaleUI.CultureName.ToLower().Contains("no")) 
                result = "NOK"; 
            return result;
        }

        protected override void UpdateInternal()
        {
            base.UpdateInternal();

            if (createCustomerTrigger)
            {
                CreateSale();
                createCustomerTrigger = false;
            }
            
            // Runs every frame so that a dragged currency item tracks the pointer.
            UpdateItemDrag();
        }
        
        /// <summary>
        /// Stops the running sale and detaches the three register handlers a sale may have left
        /// attached, then starts a fresh SaleRoutine. Removing a handler that is not attached does
        /// nothing, so this can be called at any step. StopAllCoroutines affects only coroutines on
        /// this component, not the move animations started on currency items.
        /// </summary>
        public void CreateSale()
        {
            StopAllCoroutines();
            cashRegister.ReturnActioned -= OnReturnActioned;
            cashRegister.NumericKeyActioned -= OnNumericKeyActioned;
            cashRegister.ReturnActioned -= OnReturnActionedForChange;
            StartCoroutine(SaleRoutine());
        }

        /// <summary>
        /// Puts the register into a reset, key-blocked state for the next customer. It also moves
        /// the money drop zone back onto the change zone's position, which undoes the shift that
        /// AnimateSeller applies.
        /// </summary>
        public void ResetSale()
        {
            cashRegister.Reset();
            cashRegister.blockKeys = true;
            // The change zone collider stays off except during the bounds test in
            // OnCurrencyItemDragEnd.
            customerChangeDropZone.GetComponent<Collider>().enabled = false;
            customerMoneyDropZone.transform.position = customerChangeDropZone.transform.position;
            customerMoneyDropZone.GetComponent<IDistributor>().AutoUpdate = true; // need to do that to update the drop zone
            cashRegister.EquilibrateDrawer();
        }

        /// <summary>
        /// One full sale; each step is awaited before the next one starts.
        /// </summary>
        private IEnumerator SaleRoutine()
        {
            ResetSale();

            // A customer left over from the previous sale walks out first, taking back any payment
            // that was not yet put in the drawer.
            if (customer)
            {
                yield return StartCoroutine(EndSaleRoutine());
                yield return new WaitForSeconds(1);
            }

            // Cleared after EndSaleRoutine, which still needs both lists to return money and
            // destroy the items.
            customerItems.Clear();
            customerCurrencyItems.Clear();

            yield return StartSaleRoutine();
            // Waits until the typed total matches the items' price, then the customer pays.
            yield return StartCoroutine(AnimateUntilGoodCashRegisterAmount());
            yield return new WaitForSeconds(0.3f);
            yield return StartCoroutine(AnimatePayment());
            yield return new WaitForSeconds(0.1f);

            // With the payment taken, the drawer opens and the flag hides so the player can make
            // change.
            SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterOpen);
            SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterHideFlag);
            cashRegister.drawerState = CashRegisterDrawerState.Open;
            cashRegister.flagState = CashRegisterFlagState.Closed;

            // Drawer money becomes draggable and clickable only during the change step; the
            // handlers are removed again after the change is accepted and after it leaves.
            cashRegister.Items.ForEach(i => ConfigureInteractivity(i));

            yield return StartCoroutine(AnimateUntilGoodChangeAmount());

            SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterRight);
            cashRegister.flagState = CashRegisterFlagState.OpenRight;
            cashRegister.Items.ForEach(i => CleanInteractivity(i));
            yield return new WaitForSeconds(1);

            // The payment flies into the drawer, the drawer closes, then the change flies to the
            // customer.
            yield return StartCoroutine(AnimateMoneyToCashRegister());
            yield return new WaitForSeconds(0.2f);

            SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterOpen);
            cashRegister.drawerState = CashRegisterDrawerState.Closed;
            yield return new WaitForSeconds(0.8f);

            yield return StartCoroutine(AnimateChangeToCustomer());

            cashRegister.Items.ForEach(i => CleanInteractivity(i));

            // Reports one completed sale to progression.
            progressionController.AddStep(1);
        }

        /// <summary>
        /// Must run after the items are added, because it sums their prices; items priced 3 and 4
        /// give amountItems 7 with every other amount at 0.
        /// </summary>
        private void InitializeAmounts()
        {
            amountItems = customerItems.Sum(item => item.price);
            amountCashRegister = 0;
            amountChange = 0;
            amountCustomer = 0;
        }

        /// <summary>
        /// Removes the handlers that ConfigureGoodChange added to this item.
        /// </summary>
        private void CleanGoodChange(CurrencyItem item)
        {
            item.Touchable.m_ClickedUp -= TryGatherGoodChange;
            item.Touchable.m_DraggedStart -= TryGatherGoodChange;
        }

        /// <summary>
        /// During the change step, touching the customer's money counts as pressing Return, which
        /// triggers a change check.
        /// </summary>
        private void ConfigureGoodChange(CurrencyItem item)
        {
            item.Touchable.m_ClickedUp += TryGatherGoodChange;
            item.Touchable.m_DraggedStart += TryGatherGoodChange;
        }

        private void TryGatherGoodChange()
        {
            // Goes through the register, so the same ReturnActioned handlers run as for a real key
            // press.
            cashRegister.SimulateKeyActioned(KeyCode.Return);
        }

        /// <summary>
        /// Makes a drawer item draggable and clickable between the drawer and the change zone.
        /// </summary>
        private void ConfigureInteractivity(CurrencyItem item)
        {
            item.Touchable.m_DraggedStartTch += OnCurrencyItemDragStart;
            item.Touchable.m_DraggedEndTch += OnCurrencyItemDragEnd;
            item.Touchable.m_ClickedUpTch += OnCurrencyItemClicked;
        }

        private void CleanInteractivity(CurrencyItem item)
        {
            item.Touchable.m_DraggedStartTch -= OnCurrencyItemDragStart;
            item.Touchable.m_DraggedEndTch -= OnCurrencyItemDragEnd;
            item.Touchable.m_ClickedUpTch -= OnCurrencyItemClicked;
        }

        /// <summary>
        /// A click toggles an item: an item in the change zone goes back to the drawer, and any
        /// other item goes to the end of the change zone.
        /// </summary>
        private void OnCurrencyItemClicked(Touchable touchable)
        {
            CurrencyItem clickedItem = touchable.GetComponent<CurrencyItem>();

            // The index loop finds the item's slot among the change zone's children.
            if (clickedItem.transform.parent == customerChangeDropZone.transform)
            {
                var cangeItemIndex = 0;
                var index = 0;
                
                foreach (Transform item in customerChangeDropZone.transform)
                {
                    if (item.transform == touchable.transform)
                    {
                        cangeItemIndex = index;
                        break;
                    }

                    index++;
                }

                // Removing any item except the last one leaves a gap; clicking the 2nd of 4 items,
                // for example, triggers a relayout.
                var needsUpdateDropZone = cangeItemIndex != customerChangeDropZone.transform.childCount - 1;
                
                var worldPosition = clickedItem.transform.position;

                // Passing false for the second argument mirrors every other return to the drawer
                // in this class.
                CashRegisterDrawerBox drawerBox = cashRegister.Drawer.AddCurrencyItem(clickedItem, false);

                clickedItem.transform.SetParent(drawerBox.transform);
                // Restores the scale saved when the item entered the zone; the lookup throws
                // KeyNotFoundException if no scale was saved for it.
                clickedItem.transform.localScale = itemScaleMap[clickedItem.gameObject];
                // Converts the item's current world position into the box's local space, so the
                // move starts where the item is seen.
                Vector3 startPosition = drawerBox.transform.InverseTransformPoint(worldPosition);
                Vector3 endPosition = drawerBox.GetComponent<IDistributor>().GetPosition(drawerBox.transform.childCount - 1);

                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                SoundMgr.PlaySoundOnCam(soundSettings.moneyFly);
                clickedItem.StartCoroutine(AnimationUtils.Move(clickedItem.transform, startPosition, endPosition, 0.8f, Ease.ElasticOut, Ease.ElasticOut));

                if (needsUpdateDropZone)
                {
                    customerChangeDropZone.GetComponent<IDistributor>().UpdateLayout(-1);
                }
            }
            else
            {
                // Saves the drawer-side scale before the item is reparented into the change zone.
                itemScaleMap[touchable.gameObject] = touchable.transform.localScale;

                Vector3 worldPosition = clickedItem.transform.position;
                
                IDistributor customerChangeDistributor = customerChangeDropZone.GetComponent<IDistributor>();

                clickedItem.transform.SetParent(customerChangeDropZone.transform);
                // Places the item as the last child so it takes the next free slot in the
                // distributor's layout.
                clickedItem.transform.SetSiblingIndex(customerChangeDropZone.transform.childCount - 1);
                
                Vector3 endPosition = customerChangeDropZone.transform.TransformPoint(customerChangeDistributor.GetPosition(customerChangeDropZone.transform.childCount - 1));
                
                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                SoundMgr.PlaySoundOnCam(soundSettings.moneyFly);
                clickedItem.StartCoroutine(AnimationUtils.Move(clickedItem.transform, worldPosition, endPosition, 0.8f, Ease.ElasticOut, Ease.ElasticOut, true));
            }
        }

        /// <summary>
        /// Prepares an item to follow the pointer and records where it came from, so
        /// OnCurrencyItemDragEnd can put it back or move it.
        /// </summary>
        private void OnCurrencyItemDragStart(Touchable touchable)
        {
            SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);

            needsUpdateLayout = false;
            currencyItemChangeDropZoneLastIndex = -1;
            
            // Scale is saved only for items coming from outside the change zone; items already in
            // it keep the scale saved when they entered.
            if (touchable.transform.parent != customerChangeDropZone.transform && touchable.transform.parent != null)
            {
                itemScaleMap[touchable.gameObject] = touchable.transform.localScale;
            }

            if (touchable.transform.parent == customerChangeDropZone.transform)
            {
                var cangeItemIndex = 0;
                var index = 0;
                
                foreach (Transform item in customerChangeDropZone.transform)
                {
                    if (item.transform == touchable.transform)
                    {
                        cangeItemIndex = index;
                        break;
                    }

                    index++;
                }

                // Remembered so that a drop back into the zone puts the item in the same slot.
                currencyItemChangeDropZoneLastIndex = cangeItemIndex;

                if (cangeItemIndex != customerChangeDropZone.transform.childCount - 1)
                {
                    needsUpdateLayout = true;
                }
            }
            
            // Unparenting lets UpdateItemDrag set the world position freely, and StopAllCoroutines
            // on the item halts any move animation still running on it.
            touchable.transform.SetParent(null);

            currencyItemDrag = touchable.GetComponent<CurrencyItem>();
            currencyItemDrag.StopAllCoroutines();
        }
        
        /// <summary>
        /// Decides the drop target from bounds overlap: an item overlapping the change zone lands
        /// there, and any other drop sends it back to a drawer box.
        /// </summary>
        private void OnCurrencyItemDragEnd(Touchable touchable)
        {
            CurrencyItem currencyItem = touchable.GetComponent<CurrencyItem>();
            currencyItemDrag = null;

            Collider customerChangeDropZoneCollider = customerChangeDropZone.GetComponent<Collider>();
            // A disabled collider reports empty bounds, so the collider is switched on only around
            // this test.
            customerChangeDropZoneCollider.enabled = true;

            Bounds touchableBounds = touchable.GetComponentInChildren<Collider>().bounds;
            Bounds dropZonebounds = customerChangeDropZoneCollider.bounds;

            if (touchableBounds.Intersects(dropZonebounds))
            {
                Vector3 worldPosition = currencyItem.transform.position;
                
                IDistributor customerChangeDistributor = customerChangeDropZone.GetComponent<IDistributor>();

                currencyItem.transform.SetParent(customerChangeDropZone.transform);
                // Uses the slot recorded at drag start, or the last slot for an item that came
                // from the drawer.
                currencyItem.transform.SetSiblingIndex(currencyItemChangeDropZoneLastIndex != -1 ? currencyItemChangeDropZoneLastIndex : customerChangeDropZone.transform.childCount - 1);
                
                Vector3 endPosition = customerChangeDropZone.transform.TransformPoint(customerChangeDistributor.GetPosition(currencyItemChangeDropZoneLastIndex == -1 ? customerChangeDropZone.transform.childCount - 1 : currencyItemChangeDropZoneLastIndex));
                
                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                SoundMgr.PlaySoundOnCam(soundSettings.moneyFly);
                currencyItem.StartCoroutine(AnimationUtils.Move(currencyItem.transform, worldPosition, endPosition, 0.8f, Ease.ElasticOut, Ease.ElasticOut, true));
            }
            else
            {
                // The item left the change zone, so the remaining items close the gap it left.
                if (needsUpdateLayout)
                {
                    customerChangeDropZone.GetComponent<IDistributor>().UpdateLayout(-1);
                    needsUpdateLayout = false;
                }
                
                Vector3 worldPosition = currencyItem.transform.position;

                CashRegisterDrawerBox drawerBox = cashRegister.Drawer.AddCurrencyItem(currencyItem, false);
                currencyItem.transform.SetParent(drawerBox.transform);
                // Restores the scale from itemScaleMap, which drag start or an earlier click must
                // have filled for this item.
                currencyItem.transform.localScale = itemScaleMap[currencyItem.gameObject];

                Vector3 startPosition = drawerBox.transform.InverseTransformPoint(worldPosition);
                Vector3 endPosition = drawerBox.GetComponent<IDistributor>().GetPosition(drawerBox.transform.childCount - 1);

                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                SoundMgr.PlaySoundOnCam(soundSettings.moneyFly);
                currencyItem.StartCoroutine(AnimationUtils.Move(currencyItem.transform, startPosition, endPosition, 0.8f, Ease.ElasticOut, Ease.ElasticOut));
            }

            // Turns the collider off again so it stays off outside the test.
            customerChangeDropZoneCollider.enabled = false;
        }

        /// <summary>
        /// Any touch on the payment counts as taking it; the flag is read by the wait in
        /// AnimatePayment.
        /// </summary>
        private void OnCustomerMoneyClicked()
        {
            moneyPutAside = true;
        }

        /// <summary>
        /// Moves the dragged item to the pointer's world position each frame. Its z is pinned to
        /// the change zone's depth so the bounds test at drag end compares both at the same depth.
        /// </summary>
        private void UpdateItemDrag()
        {
            if (currencyItemDrag)
            {
                var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                pos.z = customerChangeDropZone.position.z;
                currencyItemDrag.transform.position = pos;
            }
        }

        /// <summary>
        /// Typing a digit while the wrong flag shows hides the flag early, but only when the
        /// reported amount is below 10; every key resets the inactivity timer.
        /// </summary>
        private void OnNumericKeyActioned(KeyCode keycode, int amount)
        {
            if (cashRegister.flagState == CashRegisterFlagState.OpenWrong && amount < 10)
            {
                cashRegister.flagState = CashRegisterFlagState.Closed;
                SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterHideFlag);
                wrongFlagDuration = 0;
            }
            
            cashRegisterInactivityElapsed = 0;
        }

        /// <summary>
        /// Checks the typed total. A mismatch shows the wrong flag, plays the register and customer
        /// reactions, and counts an error.
        /// </summary>
        private void OnReturnActioned(int amount)
        {
            if (amountItems != amount)
            {
                SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterWrong);

                cashRegister.flagState = CashRegisterFlagState.OpenWrong;

                cashRegister.Eyes.State = CashRegisterEyesState.Open;
                cashRegister.Eyes.BlinkMultiple(1);

                SoundMgr.PlaySoundOnCam(customer.bodyClipC);
                customer.bodyState = Customer.BodyState.C;
                customerElapsedBodyState = 0;

                // Counted down in AnimateUntilGoodCashRegisterAmount; once it drops below 0 the
                // flag closes and the register resets.
                wrongFlagDuration = 3;

                TrackError();
            }

            // Stored even when wrong; the waiting loop ends only when this equals amountItems.
            amountCashRegister = amount;
            cashRegisterInactivityElapsed = 0;
        }
        
        /// <summary>
        /// Checks the change zone: its total must equal what was paid minus the price, so a payment
        /// of 20 for items costing 13 needs exactly 7. The comparison is an exact float equality.
        /// </summary>
        private void OnReturnActionedForChange(int amount)
        {
            UpdateChangeAmount();

            if (amountCustomer - amountItems != amountChange)
            {
                SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterWrong);

                cashRegister.flagState = CashRegisterFlagState.OpenWrong;

                cashRegister.Eyes.State = CashRegisterEyesState.Open;
                cashRegister.Eyes.BlinkMultiple(1);

                SoundMgr.PlaySoundOnCam(customer.bodyClipC);
                customer.bodyState = Customer.BodyState.C;
                customerElapsedBodyState = 0;

                wrongFlagDuration = 3;
                goodChange = false;

                TrackError();
            }
            else
            {
                goodChange = true;
            }
            
            cashRegisterInactivityElapsed = 0;
        }

        /// <summary>
        /// Plays one of two key sounds at random, with even odds, for every key press the register
        /// reports.
        /// </summary>
        private void OnKeyActionedBlockingRegardless()
        {
            SoundMgr.PlaySoundOnCam(UnityEngine.Random.Range(0f, 1f) < 0.5f ? soundSettings.cashRegisterKeyNumeric : soundSettings.cashRegisterKeyReturn);
        }

        /// <summary>
        /// Spawns the customer and their items, computes the amounts, and unlocks the keypad for
        /// typing the total.
        /// </summary>
        private IEnumerator StartSaleRoutine()
        {
            CreateNewCustomer();
            if (freeMode)
            {
                // The integer overload of Random.Range excludes its maximum, so this gives 1 to 3
                // random items.
                AddItemsOnCurrentCustomer(CreateRandomItems(UnityEngine.Random.Range(1, 4), cashRegister.Currency));
            }
            else
            {
                AddItemsOnCurrentCustomer(itemSettings.GetItems(customerQuizConfig, cashRegister.Currency, instantiator));
            }

            // Amounts are computed only once the items are in customerItems.
            InitializeAmounts();
            cashRegister.blockKeys = false;
            // Removed at the end of AnimateUntilGoodCashRegisterAmount, or by CreateSale if the
            // sale is replaced.
            cashRegister.ReturnActioned += OnReturnActioned;
            cashRegister.NumericKeyActioned += OnNumericKeyActioned;

            customer.armRightState = Customer.ArmRightState.Up;
            yield return StartCoroutine(AnimateCustomerArrival(1));
            customer.armRightState = Customer.ArmRightState.Normal;

            cashRegister.Eyes.State = CashRegisterEyesState.LookLeft;
            yield return new WaitForSeconds(0.8f);

            customer.bodyState = Customer.BodyState.B;
            cashRegister.Eyes.BlinkMultiple(2);
        }

        /// <summary>
        /// Walks the customer in from local x = -10 to the position they were spawned at, switching
        /// pose 60% of the way through.
        /// </summary>
        private IEnumerator AnimateCustomerArrival(float duration)
        {
            Vector3 arrivalPosition = customer.transform.localPosition;
            Vector3 startPosition = new Vector3(-10, arrivalPosition.y, arrivalPosition.z);
            customer.transform.localPosition = startPosition;
            customer.bodyState = Customer.BodyState.D;
            // Not awaited; the two waits below add up to the walk's duration.
            StartCoroutine(customer.Walk(startPosition, arrivalPosition, duration, Ease.BackOut));
            yield return new WaitForSeconds(duration * 0.6f);
            customer.bodyState = Customer.BodyState.A;
            SoundMgr.PlaySoundOnCam(customer.bodyClipA);
            yield return new WaitForSeconds(duration * 0.4f);
            // Settles the customer exactly on arrivalPosition, wherever Walk left them.
            yield return StartCoroutine(AnimationUtils.Move(customer.transform, customer.transform.localPosition, arrivalPosition,
                0.2f, Ease.Linear, Ease.BackOut));
        }

        /// <summary>
        /// Keeps the idle animations running until the confirmed register amount equals the items'
        /// total, then locks the keypad and shows the right flag.
        /// </summary>
        private IEnumerator AnimateUntilGoodCashRegisterAmount()
        {
            cashRegister.NumericPad.Blink();

            cashRegisterElapsedBlinking = 0;
            // Integer Random.Range(2, 5) yields 2, 3 or 4, stored as seconds.
            cashRegisterDurationBlinking = UnityEngine.Random.Range(2, 5);

            customerElapsedBodyState = 0;
            customerDurationBodyState = UnityEngine.Random.Range(2, 5);

            bool wait = true;

            foreach (var itm in customerItems)
            {
                // The lambda captures the local wait, so setting it to false after the loop stops
                // every label bounce.
                StartCoroutine(AnimationUtils.Bounce(itm.transform.Find("Label"), 0.05f, 2, () => wait));
            }

            while (amountItems != amountCashRegister)
            {
                // The countdown runs only while positive; a value of 3 passes below 0 after about
                // 3 seconds, and an idle value of 0 stays 0.
                wrongFlagDuration -= wrongFlagDuration > 0 ? Time.deltaTime : 0;

                cashRegisterElapsedBlinking += Time.deltaTime;
                customerElapsedBodyState += Time.deltaTime;

                cashRegisterInactivityElapsed += Time.deltaTime;

                // After a wrong total the flag closes and the register is cleared so the player
                // can type again.
                if (wrongFlagDuration < 0)
                {
                    cashRegister.flagState = CashRegisterFlagState.Closed;
                    SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterHideFlag);
                    wrongFlagDuration = 0;
                    cashRegister.Reset();
                }

                if (cashRegisterElapsedBlinking > cashRegisterDurationBlinking)
                {
                    cashRegisterElapsedBlinking = 0;
                    cashRegisterDurationBlinking = UnityEngine.Random.Range(2, 5);
                    cashRegister.Eyes.BlinkMultiple(1);
                }

                if (customerElapsedBodyState > customerDurationBodyState)
                {
                    customerElapsedBodyState = 0;
                    customerDurationBodyState = UnityEngine.Random.Range(2, 5);

                    // The customer alternates between pose B and another pose: pose C while the
                    // wrong flag shows, pose A otherwise.
                    if (customer.bodyState == Customer.BodyState.B)
                    {
                        customer.bodyState = cashRegister.flagState == CashRegisterFlagState.OpenWrong
                            ? Customer.BodyState.C
                            : Customer.BodyState.A;
                    }
                    else
                    {
                        customer.bodyState = Customer.BodyState.B;
                    }
                }
                
                // The pad blinks again after each threshold period without key input.
                if (cashRegisterInactivityDurationThreshold < cashRegisterInactivityElapsed)
                {
                    cashRegisterInactivityElapsed = 0;
                    cashRegister.NumericPad.Blink();
                }

                yield return null;
            }
            wait = false;

            // Locks the keypad and drops both handlers so later key presses no longer count toward
            // the total.
            cashRegister.blockKeys = true;
            cashRegister.ReturnActioned -= OnReturnActioned;
            cashRegister.NumericKeyActioned -= OnNumericKeyActioned;

            SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterRight);
            cashRegister.flagState = CashRegisterFlagState.OpenRight;
            cashRegister.Eyes.BlinkMultiple(3);
        }

        /// <summary>
        /// The customer speaks, hands over money worth amountCustomer, and waits for the player to
        /// take it; then the seller arm pulls the money aside.
        /// </summary>
        private IEnumerator AnimatePayment()
        {
            SoundMgr.PlaySoundOnCam(customer.bodyClipA);
            customer.bodyState = Customer.BodyState.A;
            customerElapsedBodyState = 0;

            yield return new WaitForSeconds(customer.bodyClipA.length);

            SoundMgr.PlaySoundOnCam(customer.bodyClipB);
            customer.bodyState = Customer.BodyState.B;
            customer.armLeftState = Customer.ArmLeftState.Paid;

            if (freeMode)
            {
                // Integer Random.Range gives 5 to 14 on top of the price.
                amountCustomer = amountItems + UnityEngine.Random.Range(5, 15);
            }
            else
            {
                List<int> customerMoney = AppUtils.Split<int>(customerQuizConfig.CustomerPays, int.Parse, separators);

                // A single value of -1 means the customer pays the exact price.
                if (customerMoney.Count == 1 && customerMoney[0] == -1)
                {
                    amountCustomer = amountItems;
                }
                else
                {
                    amountCustomer = customerMoney.Sum(p => p);
                    // The paid sum is raised to the price if it falls short; values 10 and 5 give
                    // 15, which becomes 18 when the items cost 18.
                    amountCustomer = amountCustomer < amountItems ? amountItems : amountCustomer;
                }
            }

            // The factory builds money whose values add up to amountCustomer, and each piece is
            // kept as a CurrencyItem.
            cashRegister.CurrencyFactory.CreateHeterogeneousSet(amountCustomer).ForEach(ci => customerCurrencyItems.Add(ci as CurrencyItem));
            customerCurrencyItems.ForEach(i => i.gameObject.SetActive(false)); // disable all items so that OnEnable() is called later when they are active

            moneyPutAside = false;

            // Items drop into the money zone one by one, 0.15 seconds apart, each listening for
            // the touch that ends the wait.
            foreach (var currency in customerCurrencyItems)
            {
                currency.transform.SetParent(customerMoneyDropZone, false);
                currency.orientation = CurrencyItemOrientation.Perspective;
                currency.gameObject.SetActive(true);
                currency.Touchable.m_ClickedUp += OnCustomerMoneyClicked;
                currency.Touchable.m_Dragged += OnCustomerMoneyClicked;
                currency.Touchable.m_TouchDown += OnCustomerMoneyClicked;

                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                yield return new WaitForSeconds(0.15f);
            }

            // The click zone is a larger target for the same touch.
            moneyDropClickZone.gameObject.SetActive(true);
            moneyDropClickZone.m_ClickedUp += OnCustomerMoneyClicked;
            moneyDropClickZone.m_TouchDown += OnCustomerMoneyClicked;
            moneyDropClickZone.m_Dragged += OnCustomerMoneyClicked;

            yield return new WaitForSeconds(0.5f);

            customer.armLeftState = Customer.ArmLeftState.Normal;

            // The zone bounces until the money is touched, with the same condition as the wait
            // below.
            StartCoroutine(AnimationUtils.Bounce(customerMoneyDropZone, 0.15f, 2, () => !moneyPutAside));

            yield return StartCoroutine(AnimateShopWhile(() => !moneyPutAside));
            
            // Detaches every handler added above so that later touches no longer change
            // moneyPutAside.
            foreach (var currency in customerCurrencyItems)
            {
                currency.Touchable.m_ClickedUp -= OnCustomerMoneyClicked;
                currency.Touchable.m_Dragged -= OnCustomerMoneyClicked;
                currency.Touchable.m_TouchDown -= OnCustomerMoneyClicked;
            }

            moneyDropClickZone.gameObject.SetActive(false);
            moneyDropClickZone.m_ClickedUp -= OnCustomerMoneyClicked;
            moneyDropClickZone.m_TouchDown -= OnCustomerMoneyClicked;
            moneyDropClickZone.m_Dragged -= OnCustomerMoneyClicked;

            yield return StartCoroutine(AnimateSeller());
        }

        /// <summary>
        /// World position of the seller arm before AnimateSeller moves it;
        /// AnimateMoneyToCashRegister uses it to bring the arm back.
        /// </summary>
        private Vector3 sellerArmOriginalPosition;
        /// <summary>
        /// The arm reaches the money, then drags both itself and the money zone down toward the
        /// bottom of the view, and finally returns.
        /// </summary>
        private IEnumerator AnimateSeller()
        {
            cashRegister.Eyes.State = CashRegisterEyesState.LookLeft;

            sellerArmOriginalPosition = sellerArm.position;

            yield return StartCoroutine(AnimationUtils.Move(sellerArm, sellerArm.position, customerMoneyDropZone.position, 0.5f, Ease.Linear, Ease.ElasticOut, true));

            var moneyDropZoneDistributor = customerMoneyDropZone.GetComponent<LinearDistributor>();
            var customerMoneyDropZoneTransform = customerMoneyDropZone.transform;
            var moneyDropZonePosition = customerMoneyDropZoneTransform.localPosition;

            var endArmPosition = customerMoneyDropZoneTransform.position;
            // Height above the view's bottom edge grows with the number of money lines; with
            // orthographicSize 5 and 2 lines, y = -5 + 1.2 + 0.5 = -3.3.
            endArmPosition.y = -Camera.main.orthographicSize + moneyDropZoneDistributor.LineCount * 0.6f;
            endArmPosition.y += 0.5f;
            endArmPosition.x = sellerArm.position.x;
            // Not awaited, so the arm and the money zone move down together over the same second.
            StartCoroutine(AnimationUtils.Move(sellerArm, sellerArm.position, endArmPosition, 1, Ease.Linear, Ease.BounceOut, true));

            // Converted into the money zone parent's space with the zone's own local x, so the
            // zone drops straight down.
            endArmPosition = customerMoneyDropZoneTransform.parent.InverseTransformVector(endArmPosition);
            endArmPosition.x = moneyDropZonePosition.x;

            SoundMgr.PlaySoundOnCam(soundSettings.sellerTakeMoney);
            yield return StartCoroutine(AnimationUtils.Move(customerMoneyDropZoneTransform, moneyDropZonePosition, endArmPosition, 1, Ease.Linear, Ease.BounceOut));

            yield return new WaitForSeconds(0.5f);
            // The arm's return is started but not awaited.
            StartCoroutine(AnimationUtils.Move(sellerArm, sellerArm.position, sellerArmOriginalPosition, 0.5f, Ease.Linear, Ease.BounceOut, true));
        }

        /// <summary>
        /// Idle animation that runs until the predicate turns false: random eye blinks and the
        /// customer switching between poses A and B.
        /// </summary>
        private IEnumerator AnimateShopWhile(Func<bool> predicate)
        {
            while (predicate())
            {
                cashRegisterElapsedBlinking += Time.deltaTime;
                customerElapsedBodyState += Time.deltaTime;

                if (cashRegisterElapsedBlinking > cashRegisterDurationBlinking)
                {
                    cashRegisterElapsedBlinking = 0;
                    cashRegisterDurationBlinking = UnityEngine.Random.Range(2, 5);
                    cashRegister.Eyes.BlinkMultiple(1);
                }

                if (customerElapsedBodyState > customerDurationBodyState)
                {
                    customerElapsedBodyState = 0;
                    customerDurationBodyState = UnityEngine.Random.Range(2, 5);
                    customer.bodyState = customer.bodyState == Customer.BodyState.B
                        ? Customer.BodyState.A
                        : Customer.BodyState.B;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Waits until OnReturnActionedForChange accepts the change. Return is the only key
        /// allowed, and the click zone and the customer's money also trigger it.
        /// </summary>
        private IEnumerator AnimateUntilGoodChangeAmount()
        {
            goodChange = false;
            // blockKeys is still true from the first step, so this exception leaves only Return
            // usable.
            cashRegister.blockException = KeyCode.Return;
            cashRegister.ReturnActioned += OnReturnActionedForChange;

            changeDropClickZone.gameObject.SetActive(true);
            // These anonymous handlers cannot be removed with -=, so they are cleared by assigning
            // null after the loop.
            changeDropClickZone.m_ClickedUp += () => cashRegister.SimulateKeyActioned(KeyCode.Return);
            changeDropClickZone.m_DraggedStart += () => cashRegister.SimulateKeyActioned(KeyCode.Return);
            customerCurrencyItems.ForEach(i => ConfigureGoodChange(i));

            // The Return key blinks every 2 seconds as a hint.
            float elapsedBlink = 0;
            float durationBlink = 2;

            while (!goodChange)
            {
                wrongFlagDuration -= wrongFlagDuration > 0 ? Time.deltaTime : 0;
                // Unlike the total step, closing the flag here does not reset the register.
                if (wrongFlagDuration < 0)
                {
                    cashRegister.flagState = CashRegisterFlagState.Closed;
                    SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterHideFlag);
                    wrongFlagDuration = 0;
                }

                elapsedBlink += Time.deltaTime;
                cashRegisterElapsedBlinking += Time.deltaTime;
                customerElapsedBodyState += Time.deltaTime;

                if (elapsedBlink > durationBlink)
                {
                    elapsedBlink = 0;
                    cashRegister.NumericPad.GetButton(KeyCode.Return).Blink(1, 1);
                }

                if (cashRegisterElapsedBlinking > cashRegisterDurationBlinking)
                {
                    cashRegisterElapsedBlinking = 0;
                    cashRegisterDurationBlinking = UnityEngine.Random.Range(2, 5);
                    cashRegister.Eyes.BlinkMultiple(1);
                }

                if (customerElapsedBodyState > customerDurationBodyState)
                {
                    customerElapsedBodyState = 0;
                    customerDurationBodyState = UnityEngine.Random.Range(2, 5);
                    customer.bodyState = customer.bodyState == Customer.BodyState.B
                        ? Customer.BodyState.A
                        : Customer.BodyState.B;
                }

                yield return null;
            }

            cashRegister.ReturnActioned -= OnReturnActionedForChange;
            cashRegister.blockException = KeyCode.None;
            changeDropClickZone.gameObject.SetActive(false);
            // Assigning null drops every handler on these two events, including the lambdas added
            // above.
            changeDropClickZone.m_ClickedUp = null;
            changeDropClickZone.m_DraggedStart = null;
            customerCurrencyItems.ForEach(i => CleanGoodChange(i));

            SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterRight);
            cashRegister.flagState = CashRegisterFlagState.OpenRight;
            cashRegister.Eyes.BlinkMultiple(2);

            customerElapsedBodyState = 0;
            customer.bodyState = Customer.BodyState.A;
        }

        /// <summary>
        /// Moves each piece of the payment into a drawer box, 0.2 seconds apart, then empties
        /// customerCurrencyItems so that EndSaleRoutine gives nothing back.
        /// </summary>
        private IEnumerator AnimateMoneyToCashRegister()
        {
            // Returns the seller arm to where it was before AnimateSeller.
            StartCoroutine(AnimationUtils.Move(sellerArm, sellerArm.position, sellerArmOriginalPosition, 0.5f, Ease.Linear, Ease.BounceOut, true));

            Coroutine coroutine = null;
            // Stops the money zone from re-laying out its items while they leave one by one; it is
            // switched back on after the loop.
            customerMoneyDropZone.GetComponent<IDistributor>().AutoUpdate = false;

            foreach (var currency in customerCurrencyItems)
            {
                Vector3 worldPosition = currency.transform.position;

                CashRegisterDrawerBox drawerBox = cashRegister.Drawer.AddCurrencyItem(currency, false);
                currency.transform.SetParent(drawerBox.transform);
                Vector3 endPosition = drawerBox.GetComponent<IDistributor>().GetPosition(drawerBox.transform.childCount - 1);
                Vector3 startPosition = drawerBox.transform.InverseTransformPoint(worldPosition);

                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                SoundMgr.PlaySoundOnCam(soundSettings.moneyFly);
                coroutine = currency.StartCoroutine(AnimationUtils.Move(currency.transform, startPosition, endPosition, 1, Ease.ElasticOut, Ease.ElasticOut));
                yield return new WaitForSeconds(0.2f);
            }
            customerMoneyDropZone.GetComponent<IDistributor>().AutoUpdate = true;
            // Every move lasts 1 second and they start in order, so the last one to start is the
            // last to finish.
            yield return coroutine;

            customerCurrencyItems.Clear();
        }

        /// <summary>
        /// Flies each item in the change zone to the customer, shrinking it to a quarter of its
        /// scale, then destroys them all.
        /// </summary>
        private IEnumerator AnimateChangeToCustomer()
        {
            Coroutine coroutine = null;
            foreach (Transform currencyTransform in customerChangeDropZone)
            {
                CurrencyItem currency = currencyTransform.GetComponent<CurrencyItem>();
                Vector3 worldPosition = currency.transform.position;
                Vector3 endPosition = customer.MoneyContainer.position;

                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                SoundMgr.PlaySoundOnCam(soundSettings.moneyFly);
                currency.StartCoroutine(AnimationUtils.Move(currency.transform, worldPosition, endPosition, 0.5f, Ease.ElasticOut, Ease.ElasticOut, true));
                coroutine = currency.StartCoroutine(AnimationUtils.Scale(currency.transform, currency.transform.localScale.x, currency.transform.localScale.x / 4, 0.5f, Ease.QuadIn, Ease.QuadIn, Ease.QuadIn));
                yield return new WaitForSeconds(0.2f);
            }
            // Waits for the last scale animation, which was also the last to start.
            yield return coroutine;
            
            foreach (Transform currencyTransform in customerChangeDropZone)
            {
                // Destroy takes effect after the current frame, so deleting children inside this
                // loop does not disturb the iteration.
                Destroy(currencyTransform.gameObject);
            }
        }

        /// <summary>
        /// Same fly-and-shrink as the change, applied to a payment that was never put in the
        /// drawer.
        /// </summary>
        private IEnumerator AnimateMoneyBackToCustomer()
        {
            Coroutine coroutine = null;
            foreach (var currency in customerCurrencyItems)
            {
                Vector3 worldPosition = currency.transform.position;
                Vector3 endPosition = customer.MoneyContainer.position;

                SoundMgr.PlaySoundOnCam(soundSettings.moneyDrop);
                SoundMgr.PlaySoundOnCam(soundSettings.moneyFly);
                currency.StartCoroutine(AnimationUtils.Move(currency.transform, worldPosition, endPosition, 0.5f, Ease.ElasticOut, Ease.ElasticOut, true));
                coroutine = currency.StartCoroutine(AnimationUtils.Scale(currency.transform, currency.transform.localScale.x, currency.transform.localScale.x / 4, 0.5f, Ease.QuadIn, Ease.QuadIn, Ease.QuadIn));
                yield return new WaitForSeconds(0.2f);
            }
            yield return coroutine;
            foreach (var currency in customerCurrencyItems)
            {
                Destroy(currency.gameObject);
            }
        }

        /// <summary>
        /// Returns any payment still in the list, closes the register, walks the customer 15 units
        /// right, and destroys the customer and their items.
        /// </summary>
        private IEnumerator EndSaleRoutine()
        {
            if (customerCurrencyItems.Count > 0)
            {
                yield return StartCoroutine(AnimateMoneyBackToCustomer());
            }

            // The pose D sound plays only if the customer was in pose A when leaving.
            if (customer.bodyState == Customer.BodyState.A)
            {
                SoundMgr.PlaySoundOnCam(customer.bodyClipD);
            }

            cashRegister.drawerState = CashRegisterDrawerState.Closed;
            cashRegister.Eyes.State = CashRegisterEyesState.Closed;
            cashRegister.flagState = CashRegisterFlagState.Closed;
            SoundMgr.PlaySoundOnCam(soundSettings.cashRegisterHideFlag);

            customer.armRightState = Customer.ArmRightState.Up;
            customer.armLeftState = Customer.ArmLeftState.Hidden;
            customer.bodyState = Customer.BodyState.D;
            
            Vector3 origin = customer.transform.localPosition;
            Vector3 destination = origin;
            destination.x += 15;
            yield return StartCoroutine(customer.Walk(origin, destination, 1.5f, Ease.BounceOut));

            Destroy(customer.gameObject);
            customerItems.ForEach(i => Destroy(i.gameObject));
            // Cleared so the next SaleRoutine sees no customer and skips the exit step.
            customer = null;
        }

        /// <summary>
        /// Spawns a prefab other than the previous one, parented under root.
        /// </summary>
        private void CreateNewCustomer()
        {
            var prefab = lastCustomerPrefab;
            // The loop draws until it picks a prefab other than the previous one. With a single
            // prefab in customerPrefabs, that prefab is reused.
            while (prefab == null || (prefab == lastCustomerPrefab && customerPrefabs.Count > 1))
            {
                prefab = customerPrefabs[UnityEngine.Random.Range(0, customerPrefabs.Count)];
            }

            lastCustomerPrefab = prefab;

            customer = UnityEngine.Object.Instantiate(prefab);
            customer.transform.SetParent(root);
            // SetParent keeps the world transform, so the local scale is set back to the prefab's
            // value, which lets the customer take on root's aspect scaling.
            customer.transform.localScale = prefab.transform.localScale;
        }

        /// <summary>
        /// Draws count random items priced in the given currency and gives each of them the
        /// currency's unit.
        /// </summary>
        private List<Item> CreateRandomItems(int count, Currency.Currency currency)
        {
            List<Item> items = new List<Item>();

            for (var i = 0; i < count; i++)
            {
                items.Add(itemSettings.GetRandomItem(currency));
            }

            items.ForEach(i => i.unit = currency.unit);

            return items;
        }

        /// <summary>
        /// Stacks the items in the customer's item container. The first item sits at the origin;
        /// each later one sits at the previous item's Stack point with x set to 0, and z drops by
        /// 0.1 per item (0.1, 0, -0.1, ...).
        /// </summary>
        private void AddItemsOnCurrentCustomer(List<Item> items)
        {
            Item item = null;
            Item oldItem = null;
            float zOffset = 0.1f;
            for (int i = 0; i < items.Count; i++)
            {
                item = items[i];
                item.transform.SetParent(customer.ItemContainer, false);

                if (oldItem == null)
                {
                    item.transform.localPosition = new Vector3(0, 0, zOffset);
                }
                else
                {
                    Vector3 pos = oldItem.Stack.position;
                    item.transform.position = pos;

                    pos = item.transform.localPosition;
                    pos.x = 0;
                    pos.z = zOffset;
                    item.transform.localPosition = pos;
                }
                customerItems.Add(item);

                oldItem = item;
                zOffset -= 0.1f;
            }
        }

        /// <summary>
        /// Sums the Value of every item in the change zone; an empty zone gives 0.
        /// </summary>
        private float GetChangeAmount()
        {
            var sum = 0f;

            foreach (Transform currency in customerChangeDropZone.transform)
            {
                sum += currency.GetComponent<CurrencyItem>().Value;
            }

            return sum;
        }

        /// <summary>
        /// Caches the change zone total in amountChange so the change check compares it with the
        /// paid amount minus the price.
        /// </summary>
        private float UpdateChangeAmount()
        {
            amountChange = GetChangeAmount();
            return amountChange;
        }
    }
}
