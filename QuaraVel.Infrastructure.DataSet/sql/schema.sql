-- Схема каталога lep (MariaDB) для MySqlDataSetProvider: 19 таблиц под именами, которые читает
-- провайдер (в том числе intemediate_poles и raiting с опечатками).
-- Типы подобраны так, чтобы MySql.Data отдавал ровно те типы CLR, что читает код через Field<T>:
-- TINYINT(1) -> Boolean, INT -> Int32, DOUBLE -> Double, DECIMAL -> Decimal, VARCHAR/TEXT -> String,
-- DATE -> DateTime. Базовые столбцы хранят русский текст; локализованные столбцы называются
-- <столбец>_<язык|локация>, а у suppliers - просто кодом локации.
-- Единицы физических величин - СИ: м, м², Па, Н, Н·м, кг, кг/м, 1/°C.
-- Внешних ключей нет: фильтры загрузки отбрасывают часть родителей, а запись идёт без транзакции.
-- Загружается в уже выбранную базу (см. .ci/mariadb.sh).

SET NAMES utf8mb4;

DROP TABLE IF EXISTS blocks, specification_headings, units, suppliers, groups_of_elements,
  types_of_dwgobjects, elements, standard_projects, dwgobjects, dwgobjects_elements,
  dwgobjects_links, conductors, types_of_trenches, trenches, trenches_elements, locations,
  intemediate_poles, pricelists, parts_pricelists;

CREATE TABLE blocks (
  id_blockname VARCHAR(128) NOT NULL PRIMARY KEY
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE specification_headings (
  id_heading INT NOT NULL PRIMARY KEY,          -- 0 = неизвестный раздел, обязателен
  heading    VARCHAR(255) NULL,
  `order`    INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE units (
  unit VARCHAR(32) NOT NULL PRIMARY KEY         -- 'шт.' обязательна
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE suppliers (
  supplier_id VARCHAR(128) NOT NULL PRIMARY KEY,
  `RU`        VARCHAR(255) NULL                 -- название поставщика для локации RU
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE groups_of_elements (
  id_group        INT NOT NULL PRIMARY KEY,
  id_parent_group INT NOT NULL DEFAULT 0,       -- 0 = корень; 47 = провода и кабели
  group_name      VARCHAR(255) NULL,
  is_visible      TINYINT(1) NOT NULL DEFAULT 1,
  use_in_lop      TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE types_of_dwgobjects (
  id_type    VARCHAR(64) NOT NULL PRIMARY KEY,  -- 'other10' - тип по умолчанию
  group_name VARCHAR(255) NULL,
  is_pole    TINYINT(1) NOT NULL DEFAULT 0,
  `order`    INT NOT NULL DEFAULT 0,
  id_heading INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE elements (
  id_element         VARCHAR(128) NOT NULL PRIMARY KEY,
  id_group           INT NOT NULL DEFAULT 0,
  id_default_heading INT NOT NULL DEFAULT 0,
  longName           TEXT NULL,
  code               VARCHAR(128) NULL,
  originFactory      VARCHAR(128) NOT NULL DEFAULT '',   -- suppliers.supplier_id
  unit               VARCHAR(32) NOT NULL DEFAULT 'шт.', -- units.unit
  weight             DOUBLE NULL,                        -- кг на единицу измерения
  price              DECIMAL(15,4) NULL,
  is_visible         TINYINT(1) NOT NULL DEFAULT 1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE standard_projects (
  id          INT NOT NULL PRIMARY KEY,
  parent_id   INT NOT NULL DEFAULT 0,           -- 0 = верхний уровень
  number      VARCHAR(64) NOT NULL DEFAULT '',
  name        VARCHAR(255) NULL,
  image_index INT NOT NULL DEFAULT 3,
  is_visible  TINYINT(1) NOT NULL DEFAULT 1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE dwgobjects (
  id                  VARCHAR(128) NOT NULL PRIMARY KEY,
  id_type             VARCHAR(64) NULL,
  id_blockname        VARCHAR(128) NULL,
  id_standard_project INT NOT NULL DEFAULT 0,
  fullName            TEXT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE dwgobjects_elements (
  id           INT NOT NULL AUTO_INCREMENT PRIMARY KEY, -- пара (id_dwgobject, id_element) может повторяться
  id_dwgobject VARCHAR(128) NOT NULL,
  id_element   VARCHAR(128) NOT NULL,
  `count`      DOUBLE NOT NULL DEFAULT 0,
  KEY (id_dwgobject)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE dwgobjects_links (
  id           INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  id_dwgobject VARCHAR(128) NOT NULL,
  link_url     VARCHAR(1024) NULL,
  link_text    VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE conductors (
  id_element       VARCHAR(128) NOT NULL PRIMARY KEY, -- elements.id_element (weight, кг/м)
  id_type          VARCHAR(64) NULL,
  multiplier       INT NOT NULL DEFAULT 1,
  diameter         DOUBLE NULL,                       -- м
  cross_section    DOUBLE NULL,                       -- м²
  elastic_module   DOUBLE NULL,                       -- Па
  alpha            DOUBLE NULL,                       -- 1/°C
  Tmax             DOUBLE NULL,                       -- Н
  Tmax_annual      DOUBLE NULL,                       -- Н
  Tmax_annual_vib  DOUBLE NULL,                       -- Н
  Tmax_annual_vibB DOUBLE NULL,                       -- Н
  clearance_pop    DOUBLE NULL,                       -- м
  clearance_unpop  DOUBLE NULL,                       -- м
  MBL              DOUBLE NULL                        -- Н
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE types_of_trenches (
  id    VARCHAR(64) NOT NULL PRIMARY KEY,
  width DOUBLE NOT NULL,                        -- м
  depth DOUBLE NOT NULL                         -- м
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE trenches (
  id         VARCHAR(64) NOT NULL PRIMARY KEY,
  trenchType VARCHAR(64) NULL,                  -- types_of_trenches.id
  tiltAngle  INT NOT NULL DEFAULT 0             -- градусы
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE trenches_elements (
  id         INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  id_trench  VARCHAR(64) NOT NULL,
  id_element VARCHAR(128) NOT NULL,
  quantity   DOUBLE NOT NULL DEFAULT 0,         -- на 1 м траншеи
  comment    VARCHAR(255) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE locations (
  id       VARCHAR(16) NOT NULL PRIMARY KEY,    -- код локации (Preferences.Location)
  name     VARCHAR(255) NULL,
  language VARCHAR(8) NULL,                     -- двухбуквенный код языка
  myorder  INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE intemediate_poles (
  id                 VARCHAR(64) NOT NULL,
  depth              DOUBLE NOT NULL,           -- заглубление, м
  moment             DOUBLE NOT NULL,           -- расчётный изгибающий момент, Н·м
  length             DOUBLE NOT NULL,           -- длина стойки, м
  area               DOUBLE NOT NULL,           -- площадь надземной части под ветром, м²
  aboveground_weight DOUBLE NOT NULL,           -- масса надземной части, кг
  flexure            DOUBLE NOT NULL,           -- прогиб вершины, м
  beta               DOUBLE NOT NULL,
  aerodynamic_coeff  DOUBLE NOT NULL,
  PRIMARY KEY (id, depth)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE pricelists (
  id_pricelist    INT NOT NULL PRIMARY KEY,
  name            VARCHAR(255) NULL,
  currency_format VARCHAR(64) NULL,             -- числовой формат Excel
  date            DATE NOT NULL,
  is_visible      TINYINT(1) NOT NULL DEFAULT 1,
  raiting         INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE parts_pricelists (
  id_part      VARCHAR(128) NOT NULL,           -- elements.id_element
  id_pricelist INT NOT NULL,
  price        DECIMAL(15,4) NOT NULL,
  PRIMARY KEY (id_part, id_pricelist)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;
