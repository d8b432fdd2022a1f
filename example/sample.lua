--region Shapes
local Shape = class("Shape")

--- Makes a shape.
-- @return Shape
function Shape.new(name, ...)
  local s = { name = name, sides = 0 }
  return s
end

function Shape:area()
  return self.sides
end
--endregion

--[[ The shapes
  that the program knows ]]
shapes = { square = Shape.new("square"), count = 1 }
shapes.count = 2
local first = Shape.new("first")
a = b
b = a
