/*
 * Code-behind for the filter editor window, whose DataContext is a ViewModel holding the Filters
 * collection shown as rows. The Add and Remove buttons of each row edit that collection. Each
 * Filter in it is subscribed to the ViewModel's PropertyChanged, so a change of the selected
 * category makes it reload its parameter list. OK and Cancel both just close the window, and
 * isCancelled is what tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Controls;
using net.zaltatec.revit.tagbyfilter.filter;
using net.zaltatec.revit.tagbyfilter.about;

namespace net.zaltatec.revit.tagbyfilter
{
    public partial class MainWindow
    {
        /// <summary>
        /// Only Cancel sets this; OK or closing the window leaves it false.
        /// </summary>
        public bool isCancelled = false;

        public MainWindow()
        {
            InitializeComponent();
        }


        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            isCancelled = true;
            Close();
        }

        /// <summary>
        /// Inserts a new filter just below the row whose button was clicked, found through the
        /// button's DataContext; if that row is not in the collection, IndexOf gives -1 and the new
        /// filter goes to index 0.
        /// </summary>
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            Filter filter = button.DataContext as Filter;
            ObservableCollection<Filter> filters = (this.DataContext as ViewModel).Filters;
            int idx = filters.IndexOf(filter);
            Filter newFilter = new Filter(this.DataContext as ViewModel);
            filters.Insert(idx + 1, newFilter);
            (this.DataContext as ViewModel).PropertyChanged += newFilter.OnCategoryChange;
        }

        /// <summary>
        /// The filter is unsubscribed from the view model before removal, so a removed row no
        /// longer reloads its parameters on category changes.
        /// </summary>
        private void Button_Click_Remove(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            Filter filter = button.DataContext as Filter;
            ObservableCollection<Filter> filters = (this.DataContext as ViewModel).Filters;
            (this.DataContext as ViewModel).PropertyChanged -= filter.OnCategoryChange;
            filters.Remove(filter);
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void buttonAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutBox aboutWindow = new AboutBox(this);
            aboutWindow.ShowDialog();
        }
    }
}
