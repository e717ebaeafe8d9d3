// Stand-in for the Revit API (Revit is the host CAD program, not available here): enumerations.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Members here count up from zero in declaration order, unlike Revit's BuiltInCategory, whose
    /// values are negative.
    /// </summary>
    public enum BuiltInCategory
    {
        OST_Views,
        OST_Areas, OST_AreaTags,
        OST_Casework, OST_CaseworkTags,
        OST_Ceilings, OST_CeilingTags,
        OST_CurtainWallPanels, OST_CurtainWallPanelTags,
        OST_DetailComponents, OST_DetailComponentTags,
        OST_Doors, OST_DoorTags,
        OST_ElectricalEquipment, OST_ElectricalEquipmentTags,
        OST_ElectricalFixtures, OST_ElectricalFixtureTags,
        OST_Floors, OST_FloorTags,
        OST_Furniture, OST_FurnitureTags,
        OST_FurnitureSystems, OST_FurnitureSystemTags,
        OST_GenericModel, OST_GenericModelTags,
        OST_LightingFixtures, OST_LightingFixtureTags,
        OST_Mass, OST_MassTags,
        OST_MechanicalEquipment, OST_MechanicalEquipmentTags,
        OST_Parking, OST_ParkingTags,
        OST_Planting, OST_PlantingTags,
        OST_PlumbingFixtures, OST_PlumbingFixtureTags,
        OST_RevisionClouds, OST_RevisionCloudTags,
        OST_Roofs, OST_RoofTags,
        OST_Rooms, OST_RoomTags,
        OST_Site, OST_SiteTags,
        OST_SpecialityEquipment, OST_SpecialityEquipmentTags,
        OST_Stairs, OST_StairsTags,
        OST_StructuralColumns, OST_StructuralColumnTags,
        OST_StructuralFoundation, OST_StructuralFoundationTags,
        OST_StructuralFraming, OST_StructuralFramingTags,
        OST_Walls, OST_WallTags,
        OST_Windows, OST_WindowTags,
        OST_MultiCategoryTags, OST_MaterialTags
    }

    public enum ViewType { FloorPlan, CeilingPlan, Section }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum UnitType { UT_Undefined }

    /// <summary>The first value is the default, tagging by the element's category.</summary>
    public enum TagMode { TM_ADDBY_CATEGORY, TM_ADDBY_MULTICATEGORY, TM_ADDBY_MATERIAL }

    public enum TagOrientation { Horizontal, Vertical }
}
