/*
 * Holds the tagging dialog's choices: target view, element category with its tag category, tag
 * mode, orientation, leader flag and filters. The constructor seeds these from the TagByFilter
 * passed in and preselects the current view and the category of TagByFilter.SelectedElement.
 * Changing the category or the mode refills Tags with tag types from TagByFilter.GetFamilySymbols,
 * sorted by name, and selects the first. Property-change events also reach the single Filter
 * created here. StartTagging hands every choice to TagByFilter.TagElementsByFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using net.zaltatec.revit.tagbyfilter.filter;
using Autodesk.Revit.DB;
using net.zaltatec.revit.tagbyfilter.data;

namespace net.zaltatec.revit.tagbyfilter
{
    public class ViewModel : INotifyPropertyChanged {
        private TagByFilter tagbyfilter;

        /// <summary>
        /// Exposed both as this public field and through the Filters property, which read and write
        /// the same reference that StartTagging passes on.
        /// </summary>
        public ObservableCollection<Filter> filters;
        private ObservableCollection<Element> viewEntries;
        private Element viewEntry;

        /// <summary>
        /// Fixed list of taggable categories, each paired with its tag category. Insertion order is
        /// the display order, and the first entry is the fallback choice.
        /// </summary>
        private ObservableCollection<CategoryTagMap> categories;
        private CategoryTagMap categoriesSelectedValue;
        private bool addLeader;

        /// <summary>
        /// Keys are labels and values are the API modes handed to tagging. The same pattern is used
        /// for orientations.
        /// </summary>
        private Dictionary<string, TagMode> tagmodes;
        private TagMode tagMode;

        private Dictionary<string, TagOrientation> tagorientations;
        private TagOrientation tagOrientation;

        public event PropertyChangedEventHandler PropertyChanged;

        private ObservableCollection<Element> tags;
        private Element tagsSelectedValue;

        public ViewModel(TagByFilter tagbyfilter) {
            this.tagbyfilter = tagbyfilter;

            categories = new ObservableCollection<CategoryTagMap>();
            categories.Add(new CategoryTagMap("Areas", BuiltInCategory.OST_Areas, BuiltInCategory.OST_AreaTags));
            categories.Add(new CategoryTagMap("Casework", BuiltInCategory.OST_Casework, BuiltInCategory.OST_CaseworkTags));
            categories.Add(new CategoryTagMap("Ceilings", BuiltInCategory.OST_Ceilings, BuiltInCategory.OST_CeilingTags));
            categories.Add(new CategoryTagMap("Curtain Panels", BuiltInCategory.OST_CurtainWallPanels, BuiltInCategory.OST_CurtainWallPanelTags));
            categories.Add(new CategoryTagMap("Detail Items", BuiltInCategory.OST_DetailComponents, BuiltInCategory.OST_DetailComponentTags));
            categories.Add(new CategoryTagMap("Doors", BuiltInCategory.OST_Doors, BuiltInCategory.OST_DoorTags));
            categories.Add(new CategoryTagMap("Electrical Equipment", BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalEquipmentTags));
            categories.Add(new CategoryTagMap("Electrical Fixtures", BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_ElectricalFixtureTags));
            categories.Add(new CategoryTagMap("Floors", BuiltInCategory.OST_Floors, BuiltInCategory.OST_FloorTags));
            categories.Add(new CategoryTagMap("Furniture", BuiltInCategory.OST_Furniture, BuiltInCategory.OST_FurnitureTags));
            categories.Add(new CategoryTagMap("Furniture Systems", BuiltInCategory.OST_FurnitureSystems, BuiltInCategory.OST_FurnitureSystemTags));
            categories.Add(new CategoryTagMap("Generic Models", BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_GenericModelTags));
            categories.Add(new CategoryTagMap("Lighting Fixtures", BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_LightingFixtureTags));
            categories.Add(new CategoryTagMap("Mass", BuiltInCategory.OST_Mass, BuiltInCategory.OST_MassTags));
            categories.Add(new CategoryTagMap("Mechanical Equipment", BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_MechanicalEquipmentTags));
            categories.Add(new CategoryTagMap("Parking", BuiltInCategory.OST_Parking, BuiltInCategory.OST_ParkingTags));
            categories.Add(new CategoryTagMap("Planting", BuiltInCategory.OST_Planting, BuiltInCategory.OST_PlantingTags));
            categories.Add(new CategoryTagMap("Plumbing Fixtures", BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_PlumbingFixtureTags));
            categories.Add(new CategoryTagMap("Revision Clouds", BuiltInCategory.OST_RevisionClouds, BuiltInCategory.OST_RevisionCloudTags));
            categories.Add(new CategoryTagMap("Roofs", BuiltInCategory.OST_Roofs, BuiltInCategory.OST_RoofTags));
            categories.Add(new CategoryTagMap("Rooms", BuiltInCategory.OST_Rooms, BuiltInCategory.OST_RoomTags));
            categories.Add(new CategoryTagMap("Site", BuiltInCategory.OST_Site, BuiltInCategory.OST_SiteTags));
            categories.Add(new CategoryTagMap("Specialty Equipment", BuiltInCategory.OST_SpecialityEquipment, BuiltInCategory.OST_SpecialityEquipmentTags));
            categories.Add(new CategoryTagMap("Stairs", BuiltInCategory.OST_Stairs, BuiltInCategory.OST_StairsTags));
            categories.Add(new CategoryTagMap("Structural Columns", BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralColumnTags));
            categories.Add(new CategoryTagMap("Structural Foundations", BuiltInCategory.OST_StructuralFoundation, BuiltInCategory.OST_StructuralFoundationTags));
            categories.Add(new CategoryTagMap("Structural Framing", BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralFramingTags));
            categories.Add(new CategoryTagMap("Walls", BuiltInCategory.OST_Walls, BuiltInCategory.OST_WallTags));
            categories.Add(new CategoryTagMap("Windows", BuiltInCategory.OST_Windows, BuiltInCategory.OST_WindowTags));

            // Must exist before CategoriesSelectedValue is set below. That setter reassigns
            // TagMode, which may clear and refill this list.
            tags = new ObservableCollection<Element>();

            Filter filter = new Filter(this);

            filters = new ObservableCollection<Filter>();
            filters.Add(filter);

            // Subscribed before the initial category is chosen below, so the filter also receives
            // that first CategoriesSelectedValue change.
            PropertyChanged += filter.OnCategoryChange;

            // Views are listed by name and the current view is preselected; if there is no current
            // view or it is not among them, ViewEntry stays null.
            List<Element> views = tagbyfilter.views.OrderBy(x => x.Name).ToList();
            viewEntries = new ObservableCollection<Element>(views);
            foreach (View v in viewEntries)
			if (tagbyfilter.currentView != null && v.Id == tagbyfilter.currentView.Id)
                ViewEntry = v;

			foreach (CategoryTagMap categoryitem in categories) {
				// BuiltInCategory values are the integer ids of the built-in categories, so the
				// cast compares directly with the element's category id. For example, a selected
				// wall matches OST_Walls and picks the Walls entry, whose tag category is
				// OST_WallTags. The loop does not stop at a match, but no two entries share a
				// Type, so at most one matches.
				if ((int)categoryitem.Type == TagByFilter.SelectedElement.Category.Id.IntegerValue){
                    CategoriesSelectedValue = categoryitem;
                }
            }

			// A selected element whose category is not listed falls back to the first entry,
			// Areas.
			if (CategoriesSelectedValue == null) {
	  			CategoriesSelectedValue = categories.First();
           }
             
            addLeader = true;

        	// Filled after the category was chosen, so the Tags reload triggered above ran with
        	// whatever TagMode held by default.
        	TagModes = new Dictionary<string, TagMode>();
			TagModes.Add("Tag by category", TagMode.TM_ADDBY_CATEGORY);
            TagModes.Add("Tag by multicategory", TagMode.TM_ADDBY_MULTICATEGORY);
            TagModes.Add("Tag by material", TagMode.TM_ADDBY_MATERIAL);

            TagOrientations = new Dictionary<string, TagOrientation>();
            TagOrientations.Add("Horizontal", TagOrientation.Horizontal);
            TagOrientations.Add("Vertical", TagOrientation.Vertical);

            TagOrientation = TagOrientation.Horizontal;

		}

		public ObservableCollection<Filter> Filters {
			get { return filters; }
			set{
				filters = value;
			}
		}

		public ObservableCollection<Element> ViewEntries {
			get{return viewEntries;}
			set{
				viewEntries= value;
			}
		}

		/// <summary>
		/// Raises ViewEntry change so listeners see the chosen view. StartTagging later requires
		/// this to be a ViewPlan.
		/// </summary>
		public Element ViewEntry{
			get{return viewEntry;}
			set{
				viewEntry = value;
				OnPropertyChanged("ViewEntry");
			}
		}

		public ObservableCollection<CategoryTagMap> Categories {
			get{return categories;}
			set{
				categories = value;
			}
		}

		/// <summary>
		/// Every assignment reloads the tag types for the current tag mode; tagging by category reads
		/// the new value's TagType, so a null value would then throw.
		/// </summary>
		public CategoryTagMap CategoriesSelectedValue {
			get{return categoriesSelectedValue;}
			set {
				categoriesSelectedValue = value;
				OnPropertyChanged("CategoriesSelectedValue");
			// Reassigning the mode reloads Tags for it. This runs after notifying listeners, so
			// subscribers see the new category while Tags still holds the previous list.
			TagMode = tagMode;
			}
		}

		public bool AddLeader {
			get{return addLeader;}
			set{
				addLeader = value;
			}
		}

		public Dictionary<string, TagMode> TagModes {
			get{return tagmodes;}
			set{tagmodes = value;}
		}

		/// <summary>
		/// Maps the mode to the category of tag types to list. By category uses the selected
		/// entry's TagType; for example, Rooms gives OST_RoomTags. Multicategory and material use
		/// the fixed multi-category and material tag categories. Any other value only stores the
		/// mode and leaves Tags as it was.
		/// </summary>
		public TagMode TagMode {
			get{return tagMode;}
			set{ 
				tagMode = value;
				
				if (tagMode == TagMode.TM_ADDBY_CATEGORY)
					UpdateTags(CategoriesSelectedValue.TagType);
				else if (tagMode == TagMode.TM_ADDBY_MULTICATEGORY)
					UpdateTags(BuiltInCategory.OST_MultiCategoryTags);
				else if (tagMode == TagMode.TM_ADDBY_MATERIAL)
					UpdateTags(BuiltInCategory.OST_MaterialTags);
			}
		}

		public Dictionary<string, TagOrientation> TagOrientations {
			get{return tagorientations;}
			set{tagorientations = value;}
		}

		public TagOrientation TagOrientation {
			get{return tagOrientation;}
			set{tagOrientation = value;}
		}

		/// <summary>
		/// Nothing is raised when no handler is attached. The Filter subscribed in the constructor
		/// is one of the handlers.
		/// </summary>
		protected void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public ObservableCollection<Element> Tags {
			get{return tags;}
			set{tags = value;}
		}

		/// <summary>
		/// UpdateTags sets this to the first entry of a freshly loaded list. Its value is the tag
		/// type StartTagging uses.
		/// </summary>
		public Element TagsSelectedValue {
			get{return tagsSelectedValue;}
			set {
				tagsSelectedValue = value;
				OnPropertyChanged("TagsSelectedValue");
			}
		}

		/// <summary>
		/// Clears and refills the same collection rather than replacing it, so anything holding the
		/// Tags reference sees the new contents. If the list comes back empty, TagsSelectedValue
		/// keeps its earlier value. For example, choosing Doors in category mode lists the door tag
		/// types and selects the alphabetically first.
		/// </summary>
		private void UpdateTags(BuiltInCategory category) {
			Tags.Clear();
			List<Element> families = tagbyfilter.GetFamilySymbols(category).OrderBy(x => x.Name).ToList();

            foreach (Element family in families){
				this.Tags.Add(family);
			}
				
			if (Tags.Count > 0)
				TagsSelectedValue = Tags.First();

			OnPropertyChanged("Tags");
		}

		/// <summary>
		/// Passes the chosen view as a ViewPlan; with no plan view chosen nothing is tagged.
		/// </summary>
		public void StartTagging(){
            ViewPlan view = viewEntry as ViewPlan;
            if (view == null)
                return;

			// Passes the element category (Type), not its tag category, together with the chosen
			// tag type, filters, leader flag, orientation and mode.
			tagbyfilter.TagElementsByFilter(
                view, 
                categoriesSelectedValue.Type,
                TagsSelectedValue,
				Filters,
                AddLeader,
                tagOrientation,
                tagMode
            ); 
		}
	}
}
