/*
 * Reads one tutorial step from JSON: hero placement, a message, an optional operation, and a list
 * of visible cell rectangles. The operation may be a full object, handled by TutotialOperation, or
 * just a type string. Cells and coordinates come as space-separated groups of comma-separated
 * numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelLoading
{
    public class Tutorial
    {
        private const string HERO_LOCATION_KEY = "hero_location";
        private const string HERO_POSITION_KEY = "hero_position";
        private const string MESSAGE_KEY = "message";
        private const string OPERATION_KEY = "operation";
        private const string VISIBLE_CELLS_KEY = "visible_cells";

        /// <summary>
        /// Parsed from an "x,y" string by ParseVector; anything without exactly two parts gives
        /// (0,0).
        /// </summary>
        public Vector2 hero_location;
        public string hero_position;
        public string message;
        public TutotialOperation operation;        

        public List<Rect> visible_cells;

        public Tutorial()
        {
            operation = new TutotialOperation();
            visible_cells = new List<Rect>();
        }

        public void ReadFromJson(JsonObject.JSON json)
        {
            hero_location = ParseVector(json.ToString(HERO_LOCATION_KEY));
            hero_position = json.ToString(HERO_POSITION_KEY);
            message = json.ToString(MESSAGE_KEY);

            // The operation is optional and may be an object or a plain string; when it is absent
            // or empty, operation keeps its constructor default.
            if (json.fields.ContainsKey(OPERATION_KEY))
            {
                object operationObject = json.fields[OPERATION_KEY];

                JsonObject.JSON operationJson = operationObject as JsonObject.JSON;
                string operationType = operationObject as string;
                if (operationJson != null)
                {
                    operation.ReadFromJson(operationJson);
                }
                else if (string.IsNullOrEmpty(operationType) == false)
                {
                    // In the string form only type is set, and cells stays empty.
                    operation.type = operationType;
                    Debug.Log("tutorial operation: " + operationType);
                }
            }

            string visibleCells = json.ToString(VISIBLE_CELLS_KEY);
            // The expected form is groups like "1,2,3,4 5,6,1,1", which give two Rects: (1,2,3,4)
            // and (5,6,1,1).
            string[] splitted = visibleCells.Split(' ');

            foreach (string cell in splitted)
            {
                string[] coords = cell.Split(',');
                // Groups with fewer than four numbers are skipped, and parts after the fourth are
                // ignored.
                if (coords.Length >= 4)
                {
                    int x = 0;
                    int y = 0;
                    int width = 0;
                    int height = 0;

                    // A part that fails to parse becomes 0, because TryParse sets its output to 0
                    // on failure.
                    int.TryParse(coords[0], out x);
                    int.TryParse(coords[1], out y);
                    int.TryParse(coords[2], out width);
                    int.TryParse(coords[3], out height);

                    Rect rect = new Rect(x, y, width, height);
                    // The list is appended to, not cleared, so a second read adds to the earlier
                    // cells.
                    visible_cells.Add(rect);
                }
            }
        }

        /// <summary>
        /// For "2.5,3" this returns (2.5, 3). A string with one part or three parts returns the
        /// zero vector. Parsing follows the current culture.
        /// </summary>
        private Vector2 ParseVector(string input)
        {
            Vector2 result = new Vector2();

            string[] coords = input.Split(',');

            if (coords.Length == 2)
            {
                float x = 0;
                float y = 0;

                float.TryParse(coords[0], out x);
                float.TryParse(coords[1], out y);

                result = new Vector2(x, y);
            }

            return result;
        }
    }

    /// <summary>
    /// Tutorial action read from an operation object: a type string plus grid cells given as "x,y"
    /// pairs separated by spaces.
    /// </summary>
    public class TutotialOperation
    {
        private const string TYPE_KEY = "type";
        private const string CELLS_KEY = "cells";

        public string type;
        public List<ItemCoords> cells;
        public TutotialOperation()
        {
            cells = new List<ItemCoords>();
        }

        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            type = jsonObject.ToString(TYPE_KEY);
            Debug.Log("tutorial operation: " + type);

            string cellsString = jsonObject.ToString(CELLS_KEY);
            string[] splitted = cellsString.Split(' ');
            foreach (string cell in splitted)
            {
                string[] coords = cell.Split(',');

                // A group needs at least two parts; for example, "0,1 2,3" adds (0,1) and (2,3),
                // while a lone "4" is skipped.
                if (coords.Length > 1)
                {
                    int x = 0;
                    int y = 0;

                    // Unparsable parts become 0, so "a,3" adds (0,3).
                    int.TryParse(coords[0], out x);
                    int.TryParse(coords[1], out y);

                    ItemCoords itemCoords = new ItemCoords(x, y);

                    cells.Add(itemCoords);
                }
            }
                     
        }
    }
}
