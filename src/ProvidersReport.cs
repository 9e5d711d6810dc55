/*
 * Builds a landscape table of Medicaid providers, skipping individual and out-of-hospital ones,
 * one row each with phones and faxes merged into one cell.
 */
using System;
using System.Collections.Generic;
using Billing;
using Common.Report.Tool3;
using TELBELIA.DomainModel.Billing;

public class ProvidersReport : Document {
    public override string Name => "Providers report";

    public override void Create() {
        Landscape = true;
        var page = AddPage();
        page.Table.Append("Type", "Name", "City", "Address", "Phones\\Faxes");
        foreach (var provider in MedicaidProvider.All) {
            if (provider.ProviderType == MedicaidProviderType.Individual 
			    || provider.ProviderType == MedicaidProviderType.OutOfHospital) {
				continue;
			}
			var phonesAndFaxes = new List<string>();
			// Each list gets a labelled line only when non-empty; with neither, the cell is empty.
			if (provider.Phones.Length > 0) {
				phonesAndFaxes.Add("Phones:" + string.Join(", ", provider.Phones));
			}
			if (provider.Faxes.Length > 0) {
				phonesAndFaxes.Add("Faxes:" + string.Join(", ", provider.Faxes));
			}
			page.Table.Append(provider.TypeName, provider.Name, provider.City, provider.Address, string.Join("\n", phonesAndFaxes.ToArray()));
			// Rows.Count - 1 is the row just appended, so each provider row gets its own bottom
			// border.
			page.Table.SetBorder(page.Table.Rows.Count - 1, RectangleStyle.Border.Bottom, 0.01f);
        }
        page.Table.SetColumnWidth(Table.Column.SizePolicy.Proportional, 0, 1, 2, 3, 4);
    }
}
