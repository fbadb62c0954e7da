/*
 * Builds an editable web form for a configuration object kept in session state and writes the
 * user's changes back into that object. RenderConfiguration walks the configuration's reflected
 * property cache, groups properties by category into boxed tables, and creates a control per
 * property kind: checkboxes or a shared radio list for bools, text boxes for strings and numbers,
 * drop-downs for enums, and a name/edit/delete table plus an Add button for lists of nested
 * configurations. Each generated control is mapped to a PropertyInfo in a session dictionary. The
 * change and click handlers look that mapping up to set values by reflection or to raise the add,
 * edit and delete events. Page_Load renders again on every request, so the controls exist before
 * their postback events are raised.
 */
using Weltador.Cloud.ObjectModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;

namespace Weltador.Cloud.SharedWebItems
{
    /// <summary>
    /// User control whose whole content is generated at run time into ConfigPlaceHolder; callers
    /// set AppConfiguration and subscribe to the detail events.
    /// </summary>
    public class AppConfigurationControl : UserControl
    {
        /// <summary>
        /// Container that RenderConfiguration clears and refills on every render; every generated
        /// box, table and control is added here.
        /// </summary>
        protected PlaceHolder ConfigPlaceHolder;

        /// <summary>
        /// Session-backed map from each generated control to the property it edits: the list
        /// property for Add, Edit and Delete buttons, and the item's "Enabled" property for item
        /// checkboxes. It returns null until the first render. Each render replaces it, and lookups
        /// use the control instance as key, so only controls from the latest render are found.
        /// </summary>
        private Dictionary<Control, PropertyInfo> ControlCallbacks
        {
            get
            {
                return Session["ControlCallbacks"] as Dictionary<Control, PropertyInfo>;
            }
            set
            {
                Session["ControlCallbacks"] = value;
            }
        }

        /// <summary>
        /// The configuration we want to edit
        /// </summary>
        public AppConfigurationBase AppConfiguration
        {
            // Returns null when the session slot is empty or holds another type;
            // RenderConfiguration then produces an empty control.
            get { return Session["AppConfiguration"] as AppConfigurationBase; }
            set { Session["AppConfiguration"] = value; }
        }

        /// <summary>
        /// Called when a new detail configuration should be added
        /// </summary>
        public event AppConfigHandler OnAddDetailConfiguration;
        /// <summary>
        /// Edit and Delete events carry the list property name and the item's name, taken from the
        /// clicked link button.
        /// </summary>
        public event AppConfigHandler OnEditDetailConfiguration;
        public event AppConfigHandler OnDeleteDetailConfiguration;

        public delegate void AppConfigHandler(object sender, AppConfigurationEventArgs e);

        /// <summary>
        /// Called when we want to save configuration to the database
        /// </summary>
        private event AppConfigHandler OnSaveConfig;

        #region Private methods

        /// <summary>
        /// Trigger event to add a new item of class appConfiguration to named List
        /// </summary>
        /// <param name="pi"></param>
        private void AddDetailConfiguration(PropertyInfo pi)
        {
            // Raises the event only when a handler is attached. The arguments carry the list
            // property's name but no item name, because the new item does not exist yet.
            if (OnAddDetailConfiguration != null)
            {
                AppConfigurationEventArgs e = new AppConfigurationEventArgs();
                e.AppConfiguration = AppConfiguration;
                e.DetailListName = pi.Name;
                OnAddDetailConfiguration.Invoke(this, e);
            }
        }

        /// <summary>
        /// Trigger event to edit a item of class appConfiguration to named List
        /// </summary>
        private void EditDetailConfiguration(string detailName, string itemName)
        {
            // Does nothing without a subscriber; detailName is the list property name and itemName
            // is the INamedConfiguration name shown in the row.
            if (OnEditDetailConfiguration != null)
            {
                AppConfigurationEventArgs e = new AppConfigurationEventArgs();
                e.AppConfiguration = AppConfiguration;
                e.DetailListName = detailName;
                e.ItemName = itemName;
                OnEditDetailConfiguration.Invoke(this, e);
            }
        }

        /// <summary>
        /// Trigger event to delete a item of class appConfiguration to named List
        /// </summary>
        private void DeleteDetailConfiguration(string detailName, string itemName)
        {
            // Same shape as EditDetailConfiguration; removing the item from the list is up to the
            // handler.
            if (OnDeleteDetailConfiguration != null)
            {
                AppConfigurationEventArgs e = new AppConfigurationEventArgs();
                e.AppConfiguration = AppConfiguration;
                e.DetailListName = detailName;
                e.ItemName = itemName;
                OnDeleteDetailConfiguration.Invoke(this, e);
            }
        }

        /// <summary>
        /// Save Configuration to Database
        /// </summary>
        private void SaveConfig()
        {
            // Raises OnSaveConfig with the whole session configuration when a handler is attached;
            // with none, nothing is saved.
            if (OnSaveConfig != null)
            {
                AppConfigurationEventArgs e = new AppConfigurationEventArgs { AppConfiguration = AppConfiguration };
                OnSaveConfig.Invoke(this, e);
            }
        }

        /// <summary>
        /// Loop through ReflectedFields and create table
        /// with editable fields for bools, ints, doubles etc.
        /// </summary>
        public void RenderConfiguration()
        {
            // Starts a fresh map before any control is created. Every Add below relies on it being
            // non-null, and each key is a newly built control, so keys never collide.
            this.ControlCallbacks = new Dictionary<Control, PropertyInfo>();

            // A null category means no box is open yet. A change of Category closes the open box
            // and opens a new one, so grouping depends on cache order: categories A, A, B, A yield
            // three boxes, with A shown twice.
            string currentCategory = null;
            Table table = new Table();

            // Collects the bool properties of a single-choice category into one radio list. The
            // list is placed after that category's table when the box closes.
            RadioButtonList singleChoiceList = null;

            // Clear all controls from place holder
            ConfigPlaceHolder.Controls.Clear();

            // The placeholder was already cleared, so a missing configuration leaves the control
            // empty rather than showing stale controls.
            if (AppConfiguration == null)
                return;

            foreach (Pair<PropertyInfo, ConfigurationParameterAttribute> f in AppConfiguration.GetReflectedFieldCache())
            {
                PropertyInfo p = f.First;
                object currentFieldValue = p.GetValue(AppConfiguration, null);
                ConfigurationParameterAttribute ca = f.Second;

                if (currentCategory == null || 
                    currentCategory != ca.Category)
                {
                    // Closes the previous box: its table, then its radio list if any, then the
                    // closing div. The list is reset so the next category starts its own.
                    if(currentCategory != null)
                    {
                        ConfigPlaceHolder.Controls.Add(table);

                        if(singleChoiceList != null)
                        {
                            ConfigPlaceHolder.Controls.Add(singleChoiceList);
                            singleChoiceList.TextChanged += rl_TextChanged;
                        }
                        ConfigPlaceHolder.Controls.Add(new LiteralControl("</div>"));
                        singleChoiceList = null;
                    }
                    table = new Table();

                    TableRow tr = new TableRow();
                    TableCell tc = new TableCell();
                    // The opening div goes straight into the placeholder ahead of the table, so
                    // the table and radio list added at closing time fall inside it.
                    ConfigPlaceHolder.Controls.Add(new LiteralControl("<div id =\"boxedFrameConfigDetail\">"));
                    tc.Controls.Add(new LiteralControl(string.Format("<h6>{0}</h6>", ca.CategoryDescription)));
                    tr.Cells.Add(tc);
                    table.Rows.Add(tr);
                    currentCategory = ca.Category;
                }

                TableRow tRow = new TableRow();
                TableCell tCell1 = new TableCell();
                TableCell tCell2 = new TableCell();

                // A list property is handled only when its type's base class is generic. For
                // example, a property typed as List<T> has base type object and is skipped with
                // continue, adding no row at all.
                if (typeof(IList).IsAssignableFrom(p.PropertyType))
                {
                    Type fieldType = p.PropertyType.BaseType;

                    if (typeof(object) == fieldType)
                        continue;

                    // Uses the first generic argument of the base class and requires that
                    // argument's direct base to be AppConfigurationBase; a type two levels below
                    // it does not qualify.
                    Type GenericBaseType = fieldType.GetGenericArguments()[0].BaseType;

                    if (GenericBaseType == typeof(AppConfigurationBase))
                    {
                        tCell1.Controls.Add(new LiteralControl(string.Format("<h7>{0}</h7>", ca.Description)));
                        tCell1.Controls.Add(new LiteralControl(string.Format("<br/>")));
                        tRow.Cells.Add(tCell1);

                        // A null list shows only the description and the Add button, with no item
                        // table.
                        if (currentFieldValue != null)
                        {
                            Table t = new Table();
                            TableHeaderRow tr = new TableHeaderRow();
                            // Ensures the header row is built only once, from the first named
                            // item. The Enabled column header appears only if that first item is
                            // enablable, giving the order Enabled, Name, Actions.
                            bool fLockInit = false;

                            // Items that are not INamedConfiguration still add an empty row.
                            foreach (object fieldValue in (currentFieldValue as IList))
                            {
                                AppConfigurationBase confBase = fieldValue as AppConfigurationBase;
                                TableRow r = new TableRow();

                                if (fieldValue is INamedConfiguration)
                                {
                                    INamedConfiguration ic = fieldValue as INamedConfiguration;
                                    PropertyInfo propInfo = confBase.GetPropertyInfo(ic.Name);
                                    TableCell tc = new TableCell();

                                    if(fieldValue is IEnablableConfiguration)
                                    {
                                        IEnablableConfiguration iec = fieldValue as IEnablableConfiguration;
                                        CheckBox cb = new CheckBox();
                                        cb.Checked = iec.Enabled;
                                        cb.CheckedChanged += cbDetailItemEnabled_CheckedChanged;
                                        // The checkbox is mapped to the item's Enabled property,
                                        // not to the list, so its handler reads the list and item
                                        // names from these attributes.
                                        cb.Attributes["detail_name"] = p.Name;
                                        cb.Attributes["item_name"] = ic.Name;
                                        ControlCallbacks.Add(cb, confBase.GetPropertyInfo("Enabled"));
                                        tc.Controls.Add(cb);
                                        r.Cells.Add(tc);
                                        
                                        if(fLockInit == false)
                                        { 
                                            TableHeaderCell th2 = new TableHeaderCell();
                                            th2.Controls.Add(new LiteralControl("Enabled"));
                                            tr.Cells.Add(th2);
                                        }
                                    }

                                    if(fLockInit == false)
                                    { 
                                        TableHeaderCell th1 = new TableHeaderCell();
                                        th1.Controls.Add(new LiteralControl("Name"));
                                        tr.Cells.Add(th1);
                                    
                                        TableHeaderCell th3 = new TableHeaderCell();
                                        th3.Controls.Add(new LiteralControl("Actions"));
                                        tr.Cells.Add(th3);
                                        t.Rows.Add(tr);

                                        fLockInit = true;
                                    }

                                    TableCell tName = new TableCell();
                                    tName.Controls.Add(new LiteralControl(ic.Name));
                                    r.Cells.Add(tName);

                                    TableCell tActions = new TableCell();

                                    LinkButton lbtnEdit = new LinkButton();
                                    lbtnEdit.Text = "Edit";
                                    lbtnEdit.Click += btnEditDetailItem_Click;
                                    lbtnEdit.Attributes["item_name"] = ic.Name;
                                    // Edit is mapped to the list property, and its handler takes
                                    // the list name from that PropertyInfo; only the item name is
                                    // carried as an attribute.
                                    ControlCallbacks.Add(lbtnEdit, p);
                                    tActions.Controls.Add(lbtnEdit);
                                    tActions.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

                                    LinkButton lbtnDelete = new LinkButton();
                                    lbtnDelete.Text = "Delete";
                                    lbtnDelete.Click += btnDeleteDetailItem_Click;
                                    lbtnDelete.Attributes["detail_name"] = p.Name;
                                    lbtnDelete.Attributes["item_name"] = ic.Name;
                                    // Delete is also mapped to the list property; its handler
                                    // takes the list name from the map and the item name from
                                    // item_name.
                                    ControlCallbacks.Add(lbtnDelete, p);
                                    tActions.Controls.Add(lbtnDelete);

                                    r.Cells.Add(tActions);
                                }
                                t.Rows.Add(r);
                            }
                            tCell1.Controls.Add(new LiteralControl("<br/>"));
                            tCell1.Controls.Add(t);

                        }
                        tCell1.Controls.Add(new LiteralControl("<br/>"));
                        // The Add button is always shown for a qualifying list, even when the list
                        // is null or empty.
                        Button btnAdd = new Button();

                        btnAdd.Text = "Add";
                        btnAdd.Click += btnAdd_Click;
                        ControlCallbacks.Add(btnAdd, p);

                        tCell1.Controls.Add(btnAdd);
                    }
                }
                else if (p.PropertyType == typeof(bool))
                {
                    // Single-choice bools become radio items instead of checkboxes. Each item's
                    // value is the property name, so rl_TextChanged can look the property up
                    // again.
                    if (ca.CategorySingleChoice == true)
                    {
                        if (singleChoiceList == null)
                        {
                            singleChoiceList = new RadioButtonList();
                        }

                        ListItem li = new ListItem(ca.Description, p.Name);
                        li.Selected = (bool)currentFieldValue;

                        singleChoiceList.Items.Add(li);
                    }
                    else
                    {
                        // An independent bool is shown as a checkbox followed by its description
                        // in the same cell.
                        CheckBox cb = new CheckBox();
                        cb.Checked = (bool)currentFieldValue;
                        cb.CheckedChanged += cb_CheckedChanged;
                        tCell1.Controls.Add(cb);
                        ControlCallbacks.Add(cb, p);
                        tCell1.Controls.Add(new LiteralControl(ca.Description));
                        tRow.Cells.Add(tCell1);
                    }
                }
                else if (p.PropertyType == typeof(string) ||
                    p.PropertyType == typeof(int) ||
                    p.PropertyType == typeof(double))
                {
                    tCell1.Controls.Add(new LiteralControl(ca.Description));
                    tRow.Cells.Add(tCell1);

                    TextBox tf = new TextBox();
                    
                    tf.TextChanged += dc_TextChanged;
                    // A null value shows as an empty box; numbers use ToString in the current
                    // culture.
                    tf.Text = currentFieldValue != null ? currentFieldValue.ToString() : null;

                    if (p.PropertyType == typeof(string))
                    {
                        // Columns and Rows are applied only when positive. Any positive TextRows
                        // switches to a multi-line box without wrapping.
                        if (ca.TextColumns > 0)
                        {
                            tf.Columns = ca.TextColumns;
                        }
                        
                        if(ca.TextRows > 0)
                        {
                            tf.TextMode = TextBoxMode.MultiLine;
                            tf.Rows = ca.TextRows;
                            tf.Wrap = false;
                        }
                    }

                    tCell2.Controls.Add(tf);
                    tRow.Cells.Add(tCell2);
                    ControlCallbacks.Add(tf, p);
                }
                else if (p.PropertyType.IsEnum == true)
                {
                    /* Create dropdownlist with the enum values and select the current value. */
                    tCell1.Controls.Add(new LiteralControl(ca.Description));
                    tRow.Cells.Add(tCell1);

                    DropDownList ddl = new DropDownList();

                    // The items are the enum's names, and the current value is selected by its
                    // name; ValueChanged parses the chosen name back into the enum.
                    string[] enumNames = Enum.GetNames(p.PropertyType);

                    foreach (string s in enumNames)
                    {
                        ddl.Items.Add(s);
                    }

                    ddl.SelectedValue = currentFieldValue.ToString();
                    tCell2.Controls.Add(ddl);
                    tRow.Cells.Add(tCell2);

                    ddl.TextChanged += dc_TextChanged;
                    ControlCallbacks.Add(ddl, p);
                }

                // Every property that is not skipped adds a row. For single-choice bools that row
                // has no cells, because their control sits in the radio list.
                table.Rows.Add(tRow);
            }

            // Closes the last open box the same way a category change does.
            ConfigPlaceHolder.Controls.Add(table);

            if(singleChoiceList != null)
            {
                ConfigPlaceHolder.Controls.Add(singleChoiceList);
                singleChoiceList.TextChanged += rl_TextChanged;
            }
            ConfigPlaceHolder.Controls.Add(new LiteralControl("</div>"));
        }

        /// <summary>
        /// Looks up the edited property through the control instance and branches on the control's
        /// exact runtime type. A TextBox bound to int or double stores 0 when parsing fails,
        /// because TryParse sets its output to 0: for example, "12a" is saved as 0. The double is
        /// parsed with the current culture's decimal separator.
        /// </summary>
        private void ValueChanged(Control senderControl)
        {
            PropertyInfo pi = ControlCallbacks[senderControl];
            Type t = senderControl.GetType();

            if (t == typeof(TextBox))
            {
                TextBox dc = senderControl as TextBox;

                if (pi.PropertyType.IsAssignableFrom(typeof(int)))
                {
                    int newVal;
                    int.TryParse(dc.Text, out newVal);
                    pi.SetValue(AppConfiguration, newVal, null);
                }
                else if (pi.PropertyType.IsAssignableFrom(typeof(double)))
                {
                    double newVal;
                    double.TryParse(dc.Text, out newVal);
                    pi.SetValue(AppConfiguration, newVal, null);
                }
                else if (pi.PropertyType.IsAssignableFrom(typeof(string)))
                {
                    pi.SetValue(AppConfiguration, dc.Text, null);
                }
                else
                    pi.SetValue(AppConfiguration, dc.Text, null);
            }
            else if (t == typeof(RadioButton))
            {
                RadioButton rb = senderControl as RadioButton;
                pi.SetValue(AppConfiguration, rb.Checked, null);
            }
            else if (t == typeof(CheckBox))
            {
                CheckBox cb = senderControl as CheckBox;
                pi.SetValue(AppConfiguration, cb.Checked, null);
            }
            else if (t == typeof(DropDownList))
            {
                DropDownList cb = senderControl as DropDownList;
                // The selected value is one of the names from Enum.GetNames, so it parses back to
                // the matching enum value.
                pi.SetValue(AppConfiguration, Enum.Parse(pi.PropertyType, cb.SelectedValue), null);
            }
        }
        #endregion Private methods

        #region Eventhandlers
        /// <summary>
        /// Sets every property listed in the radio list: the selected item's property becomes true
        /// and all others false. For items A, B and C with B chosen, this stores A=false, B=true,
        /// C=false.
        /// </summary>
        private void rl_TextChanged(object sender, EventArgs e)
        {
            RadioButtonList rlParent = (RadioButtonList)sender;

            foreach (ListItem li in rlParent.Items)
            {
                PropertyInfo pi = AppConfiguration.GetPropertyInfo(li.Value);
                pi.SetValue(AppConfiguration, (li == rlParent.SelectedItem) ? true : false, null);
            }
        }

        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            ValueChanged(sender as Control);
        }

        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            ValueChanged(sender as Control);
        }

        private void dc_TextChanged(object sender, EventArgs e)
        {
            ValueChanged(sender as Control);
        }

        #endregion Eventhandlers

        /// <summary>
        /// Runs on every request, including postbacks. ASP.NET raises Load before control events,
        /// so the handlers find the newly built controls in ControlCallbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
          RenderConfiguration();
        }

        /// <summary>
        /// Repeats the generic-base check from rendering before raising the add event with the list
        /// property.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            PropertyInfo pi = ControlCallbacks[sender as Control];
            Type fieldType = pi.PropertyType.BaseType;
            Type GenericBaseType = fieldType.GetGenericArguments()[0].BaseType;

            if (GenericBaseType == typeof(AppConfigurationBase))
            {
                // Trigger event to add a new item of class appConfiguration to named List
                AddDetailConfiguration(pi);
            }
        }

        /// <summary>
        /// The list name comes from the mapped PropertyInfo and the item name from the button's
        /// item_name attribute.
        /// </summary>
        private void btnEditDetailItem_Click(object sender, EventArgs e)
        {
            LinkButton lb = sender as LinkButton;
            PropertyInfo pi = ControlCallbacks[sender as Control];
            string itemName = lb.Attributes["item_name"];

            // Trigger event to edit a item of class appConfiguration to named List
            EditDetailConfiguration(pi.Name, itemName);
        }

        /// <summary>
        /// Finds the item through a "list.item" path built from the checkbox attributes. A list
        /// named Targets with an item named Main gives "Targets.Main". If no detail is found, or it
        /// is not enablable, the click changes nothing.
        /// </summary>
        private void cbDetailItemEnabled_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            PropertyInfo pi = ControlCallbacks[sender as Control];

            string detailName = cb.Attributes["detail_name"];
            string itemName = cb.Attributes["item_name"];

            AppConfigurationBase detail = AppConfiguration.GetDetail(string.Format("{0}.{1}", detailName, itemName));
            if(detail != null)
            {
                IEnablableConfiguration iec = detail as IEnablableConfiguration;

                if (iec != null)
                {
                    iec.Enabled = cb.Checked;
                }
            }
        }

        private void btnDeleteDetailItem_Click(object sender, EventArgs e)
        {
            LinkButton lb = sender as LinkButton;
            PropertyInfo pi = ControlCallbacks[sender as Control];
            string itemName = lb.Attributes["item_name"];

            // Trigger event to delete a item of class appConfiguration to named List
            DeleteDetailConfiguration(pi.Name, itemName);
        }

        /// <summary>
        /// Only raises OnSaveConfig through SaveConfig; the configuration is stored wherever that
        /// event's handler puts it.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveConfig();
        }
    }
}
