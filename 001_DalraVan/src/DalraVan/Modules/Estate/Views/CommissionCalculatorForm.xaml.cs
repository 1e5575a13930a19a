/*
 * Computes a real-estate brokerage commission from the form's inputs and writes the totals and a
 * step-by-step breakdown to text fields. Calculate reads the amount, deposit, rent and rate boxes,
 * and uses fixed defaults when text does not parse. It then picks a formula by the selected
 * contract type, adds VAT and halves the result for each side. The breakdown is kept in
 * DetailsBoxBK so the slider handler can append a deposit-versus-rent preview to the last result.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views
{
    public partial class CommissionCalculatorForm : Border
    {
        /// <summary>
        /// Holds the text of the last Calculate breakdown. The slider handler rebuilds DetailsBox
        /// from it on every move, so each new preview replaces the last one instead of stacking up.
        /// </summary>
        public string DetailsBoxBK = "";

        public CommissionCalculatorForm()
        {
            InitializeComponent();
            // Sets a starting amount once the named controls exist; nothing is calculated until a
            // button is pressed.
            this.AmountBox.Text = "300000000";
        }

        private void ParamTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void AmountBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void ContractTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection can change while the XAML is still loading, before the panels are
            // assigned, so the handler does nothing until they exist.
            if (SingleAmountPanel == null) return;

            if (ContractTypeBox.SelectedItem is ComboBoxItem item)
            {
                string selected = item.Content as string;
                // Hidden first, so the factor field shows only for the two deposit-based contract
                // types matched below.
                DepositToRentFactorBoxPanel.Visibility = Visibility.Collapsed;

                if (selected == "رهن کامل")
                {
                    DepositToRentFactorBoxPanel.Visibility = Visibility.Visible;
                }

                // Only the combined deposit-and-rent type swaps the single amount box for separate
                // deposit and rent boxes; every other type, including the full-deposit one, keeps
                // the single amount.
                if (selected == "رهن و اجاره")
                {
                    SingleAmountPanel.Visibility = Visibility.Collapsed;
                    RentDepositPanel.Visibility = Visibility.Visible;
                    DepositToRentFactorBoxPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    SingleAmountPanel.Visibility = Visibility.Visible;
                    RentDepositPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void Example300_Click(object sender, RoutedEventArgs e)
        {
            this.AmountBox.Text = "300000000";
            this.ContractTypeBox.SelectedIndex = 0;
            Calculate();
        }

        private void Example600_Click(object sender, RoutedEventArgs e)
        {
            this.AmountBox.Text = "600000000";
            this.ContractTypeBox.SelectedIndex = 0;
            Calculate();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            this.DetailsBox.Text = string.Empty;
            this.TotalCommissionText.Text = string.Empty;
            this.VatAmountText.Text = string.Empty;
            this.TotalWithVatText.Text = string.Empty;
            this.EachSideText.Text = string.Empty;
        }

        private void Calculate_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }

        private void Calculate()
        {
            // Parse input amount
            if (!long.TryParse(AmountBox.Text.Replace(",", ""), out long amount)) amount = 300_000_000;
            // Empty or non-numeric text falls back to a default instead of stopping, so a
            // calculation always produces figures. Commas are stripped so grouped input such as
            // 300,000,000 parses.
            if (!long.TryParse(DepositBox.Text.Replace(",", ""), out long deposit)) deposit = 0;
            if (!long.TryParse(RentBox.Text.Replace(",", ""), out long rent)) rent = 0;

            // The deposit box is entered in millions, so typing 100 gives a deposit of
            // 100,000,000.
            deposit = deposit * 1000000;

            // Parse percentages
            if (!decimal.TryParse(BaseSalePercentBox.Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal baseSalePercent)) baseSalePercent = 0.5m;
            // Percentages parse with the invariant culture, so a dot is the decimal separator
            // whatever the system locale; a failed parse gives the defaults shown, such as 0.5 for
            // the base rate and 9 for VAT.
            if (!decimal.TryParse(ExtraSalePercentBox.Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal extraSalePercent)) extraSalePercent = 0.25m;
            if (!decimal.TryParse(RentPercentBox.Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal rentPercent)) rentPercent = 0.25m;
            if (!decimal.TryParse(VatPercentBox.Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal vatPercent)) vatPercent = 9m;
            if (!long.TryParse(SaleThresholdBox.Text.Replace(",", ""), out long saleThreshold)) saleThreshold = 500_000_000;
            if (!decimal.TryParse(DepositToRentFactorBox.Text.Replace(",", ""), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal depositToRentFactor)) depositToRentFactor = 3_000_000m;

            // Percent to decimal
            decimal baseRate = baseSalePercent / 100m;
            // Each rate becomes a fraction here: 0.25 percent becomes 0.0025.
            decimal extraRate = extraSalePercent / 100m;
            decimal rentRate = rentPercent / 100m;
            decimal vatRate = vatPercent / 100m;

            decimal total = 0m;
            var details = new StringBuilder();

            // Get contract type
            string contractType = (ContractTypeBox.SelectedItem as ComboBoxItem)?.Content as string ?? "فروش";

            // Calculate base commission
            if (contractType == "فروش")
            {
                // Tiered sale commission: the part up to the threshold is charged the base rate
                // and the rest the extra rate. With 600,000,000, a 500,000,000 threshold and 0.5
                // and 0.25 percent, 500,000,000 × 0.005 = 2,500,000 and 100,000,000 × 0.0025 =
                // 250,000, for a total of 2,750,000.
                long part1 = Math.Min(amount, saleThreshold);
                // Clamped at zero, so an amount below the threshold adds no extra part.
                long part2 = Math.Max(0, amount - saleThreshold);
                decimal commission1 = part1 * baseRate;
                decimal commission2 = part2 * extraRate;
                total = commission1 + commission2;

                details.AppendLine($"مبلغ کل: {amount:N0} تومان");
                details.AppendLine($"بخش اول (تا {saleThreshold:N0}): {part1:N0} * {baseSalePercent}% = {commission1:N0}");
                details.AppendLine($"بخش مازاد: {part2:N0} * {extraSalePercent}% = {commission2:N0}");
                details.AppendLine($"جمع حق کمیسیون (بدون مالیات): {total:N0}");
            }
            else if (contractType == "اجاره")
            {
                // Here the amount is taken as the monthly rent and charged the rent rate directly.
                decimal commission = amount * rentRate;
                total = commission;
                details.AppendLine($"مبلغ اجاره ماهیانه: {amount:N0} تومان");
                details.AppendLine($"کمیسیون: {amount:N0} * {rentPercent}% = {commission:N0}");
            }
            else if (contractType == "رهن کامل")
            {
                // The full mortgage is typed, in toman, in the single amount box its type shows.
                deposit = amount;
                // تبدیل رهن به اجاره
                decimal rentEquivalent = ((decimal)deposit / 1_000_000m) * depositToRentFactor;
                // The deposit is converted to rent at the factor per million: 300,000,000 gives
                // 300 × 3,000,000 = 900,000,000, and 0.25 percent of that is 2,250,000.
                decimal commission = rentEquivalent * rentRate;
                total = commission;
                details.AppendLine($"مبلغ رهن کامل: {deposit:N0} تومان");
                details.AppendLine($"معادل اجاره: ({deposit:N0}/1,000,000) × {depositToRentFactor:N0} = {rentEquivalent:N0}");
                details.AppendLine($"¼ اجاره معادل: {commission:N0}");
            }
            else if (contractType == "رهن و اجاره")
            {
                // محاسبه اجاره وزنی: رهن + اجاره
                decimal rentEquivalent = ((decimal)deposit / 1_000_000m) * depositToRentFactor;
                // The deposit's rent equivalent is added to the typed rent before the rate
                // applies. A deposit box of 100 and a rent of 20,000,000 give 300,000,000 +
                // 20,000,000 = 320,000,000, so the commission is 800,000.
                decimal totalRent = rentEquivalent + rent;
                decimal commission = totalRent * rentRate;
                total = commission;
                details.AppendLine($"مبلغ رهن: {deposit:N0} تومان");
                details.AppendLine($"مبلغ اجاره: {rent:N0} تومان");
                details.AppendLine($"معادل اجاره از رهن: ({deposit:N0}/1,000,000) × {depositToRentFactor:N0} = {rentEquivalent:N0}");
                details.AppendLine($"جمع اجاره و معادل رهن: {totalRent:N0}");
                details.AppendLine($"¼ جمع اجاره: {commission:N0}");
            }

            // VAT
            decimal vat = total * vatRate;
            // A contract type that matches none of the labels leaves total at zero, so every
            // figure shown is zero.
            decimal totalWithVat = total + vat;
            // Each side pays half of the VAT-inclusive total: 2,750,000 plus 9 percent VAT of
            // 247,500 gives 2,997,500, so each side pays 1,498,750.
            decimal eachSide = totalWithVat / 2m;

            // Show results
            TotalCommissionText.Text = $"{total:N0} تومان";
            VatAmountText.Text = $"{vat:N0} تومان";
            TotalWithVatText.Text = $"{totalWithVat:N0} تومان";
            EachSideText.Text = $"{eachSide:N0} تومان";

            details.AppendLine($"مالیات ({vatPercent}%): {vat:N0}");
            details.AppendLine($"جمع با مالیات: {totalWithVat:N0}");
            details.AppendLine($"سهم هر طرف: {eachSide:N0}");

            DetailsBox.Text = DetailsBoxBK = details.ToString();
        }

        private void RentExchangeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Get current deposit and rent values
            if (!long.TryParse(DepositBox.Text.Replace(",", ""), out long deposit)) return;
            // Unlike Calculate, deposit or rent text that does not parse leaves the details
            // unchanged instead of using defaults.
            if (!long.TryParse(RentBox.Text.Replace(",", ""), out long rent)) return;

            // The deposit box is read in millions, as in Calculate.
            deposit = deposit * 1000000;

            if (!decimal.TryParse(DepositToRentFactorBox.Text.Replace(",", ""), out decimal depositToRentFactor)) depositToRentFactor = 3_000_000m;

            double value = e.NewValue;

            // Each slider unit trades 100,000,000 of deposit for 3,000,000 of monthly rent. With a
            // deposit of 100 million and rent of 20,000,000, a value of 1 gives 200,000,000 and
            // 17,000,000; negative values move the other way.
            long calcDeposit = deposit + (long)(value * 100_000_000);    // Increase deposit
            long calcRent = rent + (long)(value * 3_000_000  * -1);      // Decrease rent
            // Clamped so that a large slide cannot show a negative deposit or rent.
            calcDeposit = Math.Max(0, calcDeposit);
            calcRent = Math.Max(0, calcRent);

            // Show only preview result in details
            var sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine("⚡ پیش‌نمایش نسبت رهن و اجاره با توجه به اسلایدر:");
            sb.AppendLine();
            sb.AppendLine($"رهن محاسبه‌شده: {calcDeposit:N0} تومان");
            sb.AppendLine($"اجاره محاسبه‌شده: {calcRent:N0} تومان");

            // Built from the saved breakdown each time, so only the latest preview appears below
            // it.
            DetailsBox.Text = DetailsBoxBK + sb.ToString();
        }
    }
}
